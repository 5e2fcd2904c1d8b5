using App.Sync;

namespace App
{
	class Program
	{
		static void Main(string[] args)
		{
			ServiceRegistrar.RegisterServices();
			new WorkingSetTrimmer(1000).Start();
			new SyncService().Run();
			// Blocks while listening on the queue.
			new CommandListener().Run();
		}
	}
}
