// The start: plays the engine's part. Usage: Host DATA_FOLDER CLOUD_FOLDER [VIDEO_REWARD]
// then one command a line on standard input (see Session).
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: Host DATA_FOLDER CLOUD_FOLDER [VIDEO_REWARD]");
				return 2;
			}
			int reward = args.Length > 2 ? int.Parse(args[2]) : Session.DefaultVideoReward;
			Session session = new Session(args[0], args[1], reward, Console.Out);
			string line;
			while (!session.Ended && (line = Console.ReadLine()) != null)
				session.Execute(line);
			session.End();
			return 0;
		}
	}
}
