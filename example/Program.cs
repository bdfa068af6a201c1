/*
 * Signs a bot into a world from six command-line arguments, says one greeting, then prints chat
 * and avatar events as they arrive. Handlers are attached before connecting. The endless Wait(100)
 * loop is where those handlers get to run. Each sign-in step prints its return code cast to
 * ReasonCode, but a failing code does not stop the program.
 */
using System;
using VP;

namespace Example {
	/// <summary>
	/// An example bot: signs in, says one line, then prints the chat and avatars it hears.
	/// </summary>
	public class Program {
		public static int Main(string[] args) {
			// Six arguments are needed, in the order the usage line gives them; with fewer, the
			// program prints usage and exits with code 1.
			if (args.Length < 6) {
				Console.WriteLine("usage: Example host port username password botname world");
				return 1;
			}
			Instance bot = new Instance();
			bot.EventChat += (sender, chat) => Console.WriteLine("{0} (session {1}): {2}", chat.User, chat.Session, chat.Text);
			bot.EventAvatarAdd += (sender, avatar) => Console.WriteLine("{0} (session {1}) is here", avatar.Name, avatar.Session);
			bot.EventAvatarChange += (sender, avatar) => Console.WriteLine("{0} moved to {1}, {2}, {3}", avatar.Name, avatar.X, avatar.Y, avatar.Z);
			bot.EventAvatarDelete += (sender, avatar) => Console.WriteLine("{0} (session {1}) left", avatar.Name, avatar.Session);
			// int.Parse throws if the port argument is not a number.
			Console.WriteLine("connect: {0}", (ReasonCode)bot.Connect(args[0], int.Parse(args[1])));
			Console.WriteLine("login: {0}", (ReasonCode)bot.Login(args[2], args[3], args[4]));
			Console.WriteLine("enter: {0}", (ReasonCode)bot.Enter(args[5]));
			bot.Say("Hello from " + args[4] + "!");
			// The loop never ends, so the process only stops when it is killed.
			while (true)
				bot.Wait(100);
		}
	}
}
