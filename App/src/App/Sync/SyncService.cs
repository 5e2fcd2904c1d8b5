/*
 * Receives sync messages and applies them to model handlers. Run builds a map from model type to
 * handler type out of SyncDataHandlerAttribute plugins, and returns early when there are none.
 * Otherwise it starts two background threads. One serves request/response messages and replies
 * with the handler result as text. The other consumes events without replying. Both feed
 * HandleSyncData, which matches the model type by its full name and invokes a static handler
 * method named after the action.
 */
using System;
using System.Collections.Generic;
using Kiss;
using System.Threading;
using Kiss.Events;
using static Kiss.Events.SyncDataBroker;
using Kiss.Json;
using Kiss.Plugin;
using Kiss.Utils;

namespace App.Sync
{
	class SyncService : ServiceBase
	{
		public override void Run()
		{
			EventConfig config = EventConfig.Instance;
			Dictionary<Type, Type> _handlerMap = new Dictionary<Type,Type>();
			foreach (SyncDataHandlerAttribute attr in Kiss.Plugin.Plugins.GetPlugins<SyncDataHandlerAttribute>())
			{
				// A later attribute for the same model type overwrites an earlier one, so each
				// model keeps at most one handler type.
				_handlerMap[attr.ModelType] = attr.Decorates;
			}
			if (_handlerMap.Count == 0)
			{
                LogManager.GetLogger<SyncService>().Info(Resources.Strings.GetString0());
				return;
			}


			LogManager.GetLogger<SyncService>().Info(Resources.Strings.GetString1(), _handlerMap.Count);
			// Each broker call blocks on its own thread, so Run returns as soon as both threads
			// are started.
			new Thread(() => {
				Broker.DoResponse(
					config.Addr_Bind, config[Resources.Strings.GetString12()].ToInt(10),
                    Resources.Strings.GetString13(),
						delegate (string data)
						{
							return HandleSyncData(_handlerMap, data).ToString();
						});
			}).Start();
			new Thread(() => {
				Broker.DoEvent(
					config.Addr_Bind,
					config[Resources.Strings.GetString14()].ToInt(5),
                    Resources.Strings.GetString15(),
					delegate(string data)
					{
						HandleSyncData(_handlerMap, data);
					});
			}).Start();
		}

		/// <summary>
		/// When the first character is '0', the next 8 characters give the header length L, the
		/// header JSON follows, and the rest is the payload; with "00000042" the header is
		/// data[9..51) and the payload starts at index 51. The method returns false only on empty
		/// input or an exception. Other prefixes or unmatched types still return true.
		/// </summary>
		private static Boolean HandleSyncData(Dictionary<Type,Type> _handlerMap, String data)
		{		
			try
			{
				if(string.IsNullOrEmpty(data))
				{
					return false;
				}
				if(data[0] == '0')
				{
					int length = data.Substring(1, 8).ToInt();
					JavaScriptSerializer s = new JavaScriptSerializer();
					SyncData syncdata = s.Deserialize<SyncData>(data.Substring(9, length));
					// Dictionary keys are unique, so at most one pair matches a given type name.
					foreach (KeyValuePair<Type, Type> pair in _handlerMap)
					{
						if (syncdata.TypeName == pair.Key.FullName)
						{
							// The payload is read as an array of the model type, so handler
							// methods receive an array argument.
							var obj = s.Deserialize(pair.Key.MakeArrayType() ,data.Substring(length + 9));
							var _method = pair.Value.GetMethod(StringEnum<ActionType>.ToString(syncdata.Action));
							if (_method == null)
							{
                                LogManager.GetLogger<SyncService>().Warn(Resources.Strings.GetString2(), pair.Value.FullName, StringEnum<ActionType>.ToString(syncdata.Action));
							}
							else
							{
								// Invoke is called with a null target, so the handler method must
								// be static.
								_method.Invoke(null, new object[] { obj });
							}
						}
					}
					
				}
				return true;
			}
			catch (Exception er)
			{
				LogManager.GetLogger<SyncService>().Error(ExceptionUtil.WriteException(er));
				return false;
			}
		}
	}
}
