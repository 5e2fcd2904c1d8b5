// Stand-in for the Kiss framework's services, plug-ins and commands: only the members that the
// project calls, with the lookups that CommandFactory and Plugins make through ServiceLocator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Kiss.Plugin;

namespace Kiss
{
    public abstract class ServiceBase
    {
        public abstract void Run();
    }

    public class ServiceLocator
    {
        private static readonly ServiceLocator instance = new ServiceLocator();
        private readonly Dictionary<Type, Type> components = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static ServiceLocator Instance
        {
            get { return instance; }
        }

        public void AddComponent(string key, Type serviceType, Type classType)
        {
            lock (components)
            {
                components[serviceType] = classType;
                instances.Remove(serviceType);
            }
        }

        /// <summary>
        /// The one instance of the class registered for T; throws when none is registered.
        /// </summary>
        public T Resolve<T>()
        {
            lock (components)
            {
                object service;
                if (!instances.TryGetValue(typeof(T), out service))
                {
                    Type classType;
                    if (!components.TryGetValue(typeof(T), out classType))
                        throw new InvalidOperationException("No component registered for " + typeof(T).FullName);
                    service = Activator.CreateInstance(classType);
                    instances[typeof(T)] = service;
                }
                return (T)service;
            }
        }
    }

    public interface ICommand
    {
        bool CanProcss(string message);
        string Execute(Hashtable parameters);
    }

    public static class CommandFactory
    {
        /// <summary>
        /// The message's "command" entry names the command; the first ICommand that accepts it runs.
        /// </summary>
        public static string Process(Hashtable parameters)
        {
            string name = Convert.ToString(parameters["command"]);
            foreach (Type type in ServiceLocator.Instance.Resolve<ITypeFinder>().Find(typeof(ICommand)))
            {
                var command = (ICommand)Activator.CreateInstance(type, true);
                if (command.CanProcss(name))
                    return command.Execute(parameters);
            }
            return null;
        }
    }
}

namespace Kiss.Plugin
{
    public interface ITypeFinder
    {
        /// <summary>
        /// Every concrete class that can be assigned to requestedType.
        /// </summary>
        IList<Type> Find(Type requestedType);
    }

    /// <summary>
    /// Finds types in the assemblies of the application domain, after loading those in the
    /// program's folder.
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        public IList<Type> Find(Type requestedType)
        {
            LoadFolderAssemblies();
            var result = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                result.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && requestedType.IsAssignableFrom(t)));
            }
            return result;
        }

        private static void LoadFolderAssemblies()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe")))
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (loaded.Add(name.Name))
                        Assembly.Load(name);
                }
                catch (Exception)
                {
                    // Not a .NET assembly, or one that cannot be loaded here.
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public abstract class PluginAttribute : Attribute
    {
        /// <summary>
        /// The class that carries the attribute.
        /// </summary>
        public Type Decorates { get; set; }
    }

    public static class Plugins
    {
        public static IList<T> GetPlugins<T>() where T : PluginAttribute
        {
            var plugins = new List<T>();
            foreach (Type type in ServiceLocator.Instance.Resolve<ITypeFinder>().Find(typeof(object)))
            {
                foreach (T attribute in type.GetCustomAttributes(typeof(T), false))
                {
                    attribute.Decorates = type;
                    plugins.Add(attribute);
                }
            }
            return plugins;
        }
    }
}
