/*
 * Listens for command messages and runs each one. Run reads the bind address and a worker count
 * from EventConfig, then gives the broker a shared handler. The handler logs the raw text, parses
 * it as a JSON Hashtable and passes it to CommandFactory.Process.
 */
using System;
using Kiss;
using Kiss.Plugin;
using System.Collections;
using Kiss.Json;
using Kiss.Utils;
using Kiss.Events;

namespace App.Sync
{
	class CommandListener : ServiceBase
	{
		private static Action<String> m_Handle;
		public override void Run()
		{
			EventConfig config = EventConfig.Instance;
			string addr = config.Addr_Bind;
			int workers = config[Resources.Strings.GetString10()].ToInt(5);
			// The delegate is kept in a static field, so repeated Run calls hand the broker the
			// same delegate instance.
			if ( m_Handle == null)
			{
				m_Handle = handle;
			}
			Broker.DoEvent(addr, workers,m_Handle);
		}

		static void handle(String data)
		{
			// Parse and processing errors are logged and swallowed, so one bad message never
			// propagates back into the broker.
			try
			{
                LogManager.GetLogger<CommandListener>().Info(Resources.Strings.GetString11(), data);

				Hashtable action = new JavaScriptSerializer().Deserialize<Hashtable>(data);
				Kiss.CommandFactory.Process(action);
			}
			catch (Exception er)
			{
				LogManager.GetLogger<CommandListener>().Error(ExceptionUtil.WriteException(er));
			}
		}
	}
}
