/*
 * Registers AppDomainTypeFinder as the ITypeFinder component in the ServiceLocator, under a key
 * taken from the Strings table.
 */
using System;
using Kiss;
using Kiss.Plugin;
using Kiss.Json;
using Kiss.Utils;

namespace App.Sync
{
	class ServiceRegistrar
	{
		internal static void RegisterServices()
		{
			ServiceLocator.Instance.AddComponent(Resources.Strings.GetString9(), typeof(ITypeFinder), typeof(AppDomainTypeFinder));
		}
	}
}
