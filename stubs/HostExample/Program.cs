// Stand-in for iikoFront's part in a run: the in-memory host with its configs folder (the first argument,
// else "configs" beside the program), and the plugin constructed as iikoFront constructs it once the
// licence module 21016318 is granted. There is no licence check here and no key.
using System;
using System.IO;
using Stubs;

namespace HostExample
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var host = new FrontHost(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs"));

			using (new Plugin.EntryPoint())
			{
				Console.WriteLine($"Plugins menu: {string.Join(", ", host.Buttons.Keys)}. Enter disposes the plugin");
				Console.ReadLine();
			}

			Console.WriteLine($"Plugins menu: {string.Join(", ", host.Buttons.Keys)}");
		}
	}
}
