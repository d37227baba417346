// Stands in for the Parse cloud-save server and its client (ParseObject, ParseQuery, ParseClient).
// The "server" is a folder, ParseClient.StorageFolder, which the start sets: each object is one
// JSON file there named "<class>.<objectId>.json", holding its times and its values (strings,
// bools and numbers, as the game stores them). The work is done at once and handed back as a
// finished task. A missing object or any I/O error (no folder set, unreadable file) faults the
// task, which is how the game sees "offline". Times come from the local clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseClient
	{
		/// The folder that stands for the server; the start sets it.
		public static string StorageFolder;
	}

	public class ParseObject
	{
		private readonly string m_className;
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public ParseObject(string className)
		{
			m_className = className;
		}

		public string ObjectId { get; private set; }
		public DateTime? CreatedAt { get; private set; }
		public DateTime? UpdatedAt { get; private set; }

		public object this[string key]
		{
			get { return m_values[key]; }
			set { m_values[key] = value; }
		}

		public static ParseQuery GetQuery(string className)
		{
			return new ParseQuery(className);
		}

		/// A first save gives the object its id and CreatedAt; every save sets UpdatedAt. A failed
		/// save leaves them as they were.
		public Task SaveAsync()
		{
			try
			{
				string id = ObjectId ?? Guid.NewGuid().ToString("N").Substring(0, 10);
				DateTime now = DateTime.Now;
				var file = new SavedFile { CreatedAt = CreatedAt ?? now, UpdatedAt = now, Values = m_values };
				File.WriteAllText(FilePath(m_className, id), JsonSerializer.Serialize(file));
				ObjectId = id;
				CreatedAt = file.CreatedAt;
				UpdatedAt = now;
				return Task.CompletedTask;
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
		}

		public Task DeleteAsync()
		{
			try
			{
				string path = FilePath(m_className, ObjectId);
				if (!File.Exists(path))
				{
					throw new FileNotFoundException("no object " + m_className + " " + ObjectId);
				}
				File.Delete(path);
				return Task.CompletedTask;
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
		}

		internal static ParseObject Load(string className, string objectId)
		{
			var file = JsonSerializer.Deserialize<SavedFile>(File.ReadAllText(FilePath(className, objectId)));
			var obj = new ParseObject(className) { ObjectId = objectId, CreatedAt = file.CreatedAt, UpdatedAt = file.UpdatedAt };
			foreach (var pair in file.Values)
			{
				obj.m_values[pair.Key] = FromJson((JsonElement)pair.Value);
			}
			return obj;
		}

		private static object FromJson(JsonElement value)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.String: return value.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					long whole;
					if (value.TryGetInt64(out whole)) return whole;
					return value.GetDouble();
				case JsonValueKind.Null: return null;
				default: throw new InvalidDataException("unsupported value " + value);
			}
		}

		// Ids are made here of letters and digits only, so any other id cannot name a file.
		private static string FilePath(string className, string objectId)
		{
			if (string.IsNullOrEmpty(objectId) || !IsPlainName(objectId) || !IsPlainName(className))
			{
				throw new FileNotFoundException("no object " + className + " " + objectId);
			}
			return Path.Combine(ParseClient.StorageFolder, className + "." + objectId + ".json");
		}

		private static bool IsPlainName(string name)
		{
			foreach (char c in name)
			{
				if (!char.IsLetterOrDigit(c)) return false;
			}
			return true;
		}

		private class SavedFile
		{
			public DateTime CreatedAt { get; set; }
			public DateTime UpdatedAt { get; set; }
			public Dictionary<string, object> Values { get; set; }
		}
	}

	public class ParseQuery
	{
		private readonly string m_className;

		internal ParseQuery(string className)
		{
			m_className = className;
		}

		/// Faults when the object is missing or cannot be read.
		public Task<ParseObject> GetAsync(string objectId)
		{
			try
			{
				return Task.FromResult(ParseObject.Load(m_className, objectId));
			}
			catch (Exception e)
			{
				return Task.FromException<ParseObject>(e);
			}
		}
	}
}
