using System;
using Kiss;
using Kiss.Plugin;
using Kiss.Json;
using Kiss.Utils;

namespace App.Sync
{
	class ServiceRegistrar
	{
		private static Action Database_start;
		internal static void Database_start_()
		{
			ServiceLocator.Instance.AddComponent(Resources.Strings.GetString9(), typeof(ITypeFinder), typeof(AppDomainTypeFinder));
		}
	}
}
