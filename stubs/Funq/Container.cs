// Stand-in for the Funq container (Funq.dll, not served by a package registry). Only the members that
// pelsaZo calls: named and unnamed instances, factories with up to seven run-time arguments keyed by
// their argument types, Resolve, LazyResolve and reuse (None builds anew on each Resolve; Container and
// Hierarchy keep the first instance).
using System;
using System.Collections.Generic;

namespace Funq
{
    /// <summary>How long an instance built by a factory is kept.</summary>
    public enum ReuseScope
    {
        Hierarchy,
        Container,
        None
    }

    /// <summary>Thrown when a service is resolved that nothing registered.</summary>
    public class ResolutionException : Exception
    {
        public ResolutionException(Type serviceType, string name)
            : base(string.Format("Required dependency of type {0}{1} could not be resolved.", serviceType.FullName,
                                 name == null ? "" : " named '" + name + "'"))
        {
        }
    }

    /// <summary>Holds the registered factories and instances.</summary>
    public class Container
    {
        class Entry
        {
            public Delegate Factory;
            public ReuseScope Reuse;
            public bool HasInstance;
            public object Instance;

            public object GetInstance(Func<object> create)
            {
                if (HasInstance)
                {
                    return Instance;
                }
                object value = create();
                if (Reuse != ReuseScope.None)
                {
                    Instance = value;
                    HasInstance = true;
                }
                return value;
            }
        }

        readonly Dictionary<Tuple<Type, string>, Entry> entries = new Dictionary<Tuple<Type, string>, Entry>();

        public Container()
        {
            DefaultReuse = ReuseScope.Container;
        }

        /// <summary>Reuse given to factories registered from now on.</summary>
        public ReuseScope DefaultReuse { get; set; }

        /// <summary>Registers an instance; every Resolve returns it.</summary>
        public void Register<TService>(TService instance)
        {
            Register(null, instance);
        }

        /// <summary>Registers an instance under a name.</summary>
        public void Register<TService>(string name, TService instance)
        {
            entries[Key(typeof(Func<Container, TService>), name)] = new Entry { HasInstance = true, Instance = instance, Reuse = ReuseScope.Container };
        }

        /// <summary>Registers a factory that takes 0 run-time argument(s).</summary>
        public void Register<TService>(Func<Container, TService> factory)
        {
            Register(typeof(Func<Container, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 1 run-time argument(s).</summary>
        public void Register<TService, A1>(Func<Container, A1, TService> factory)
        {
            Register(typeof(Func<Container, A1, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 2 run-time argument(s).</summary>
        public void Register<TService, A1, A2>(Func<Container, A1, A2, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 3 run-time argument(s).</summary>
        public void Register<TService, A1, A2, A3>(Func<Container, A1, A2, A3, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, A3, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 4 run-time argument(s).</summary>
        public void Register<TService, A1, A2, A3, A4>(Func<Container, A1, A2, A3, A4, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, A3, A4, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 5 run-time argument(s).</summary>
        public void Register<TService, A1, A2, A3, A4, A5>(Func<Container, A1, A2, A3, A4, A5, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, A3, A4, A5, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 6 run-time argument(s).</summary>
        public void Register<TService, A1, A2, A3, A4, A5, A6>(Func<Container, A1, A2, A3, A4, A5, A6, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, A3, A4, A5, A6, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Registers a factory that takes 7 run-time argument(s).</summary>
        public void Register<TService, A1, A2, A3, A4, A5, A6, A7>(Func<Container, A1, A2, A3, A4, A5, A6, A7, TService> factory)
        {
            Register(typeof(Func<Container, A1, A2, A3, A4, A5, A6, A7, TService>), null, factory, DefaultReuse);
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService>()
        {
            var entry = GetEntry(typeof(Func<Container, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, TService>)entry.Factory)(this));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1>(A1 arg1)
        {
            var entry = GetEntry(typeof(Func<Container, A1, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, TService>)entry.Factory)(this, arg1));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2>(A1 arg1, A2 arg2)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, TService>)entry.Factory)(this, arg1, arg2));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2, A3>(A1 arg1, A2 arg2, A3 arg3)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, A3, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, A3, TService>)entry.Factory)(this, arg1, arg2, arg3));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2, A3, A4>(A1 arg1, A2 arg2, A3 arg3, A4 arg4)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, A3, A4, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, A3, A4, TService>)entry.Factory)(this, arg1, arg2, arg3, arg4));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2, A3, A4, A5>(A1 arg1, A2 arg2, A3 arg3, A4 arg4, A5 arg5)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, A3, A4, A5, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, A3, A4, A5, TService>)entry.Factory)(this, arg1, arg2, arg3, arg4, arg5));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2, A3, A4, A5, A6>(A1 arg1, A2 arg2, A3 arg3, A4 arg4, A5 arg5, A6 arg6)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, A3, A4, A5, A6, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, A3, A4, A5, A6, TService>)entry.Factory)(this, arg1, arg2, arg3, arg4, arg5, arg6));
        }

        /// <summary>Builds (or returns the kept) TService from the factory registered for these argument types.</summary>
        public TService Resolve<TService, A1, A2, A3, A4, A5, A6, A7>(A1 arg1, A2 arg2, A3 arg3, A4 arg4, A5 arg5, A6 arg6, A7 arg7)
        {
            var entry = GetEntry(typeof(Func<Container, A1, A2, A3, A4, A5, A6, A7, TService>), null, typeof(TService));
            return (TService)entry.GetInstance(() => ((Func<Container, A1, A2, A3, A4, A5, A6, A7, TService>)entry.Factory)(this, arg1, arg2, arg3, arg4, arg5, arg6, arg7));
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<TService> LazyResolve<TService>()
        {
            return () => Resolve<TService>();
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, TService> LazyResolve<TService, A1>()
        {
            return (arg1) => Resolve<TService, A1>(arg1);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, TService> LazyResolve<TService, A1, A2>()
        {
            return (arg1, arg2) => Resolve<TService, A1, A2>(arg1, arg2);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, A3, TService> LazyResolve<TService, A1, A2, A3>()
        {
            return (arg1, arg2, arg3) => Resolve<TService, A1, A2, A3>(arg1, arg2, arg3);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, A3, A4, TService> LazyResolve<TService, A1, A2, A3, A4>()
        {
            return (arg1, arg2, arg3, arg4) => Resolve<TService, A1, A2, A3, A4>(arg1, arg2, arg3, arg4);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, A3, A4, A5, TService> LazyResolve<TService, A1, A2, A3, A4, A5>()
        {
            return (arg1, arg2, arg3, arg4, arg5) => Resolve<TService, A1, A2, A3, A4, A5>(arg1, arg2, arg3, arg4, arg5);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, A3, A4, A5, A6, TService> LazyResolve<TService, A1, A2, A3, A4, A5, A6>()
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6) => Resolve<TService, A1, A2, A3, A4, A5, A6>(arg1, arg2, arg3, arg4, arg5, arg6);
        }

        /// <summary>Returns a function that resolves TService when it is called, not now.</summary>
        public Func<A1, A2, A3, A4, A5, A6, A7, TService> LazyResolve<TService, A1, A2, A3, A4, A5, A6, A7>()
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6, arg7) => Resolve<TService, A1, A2, A3, A4, A5, A6, A7>(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }

        void Register(Type factoryType, string name, Delegate factory, ReuseScope reuse)
        {
            // A later registration of the same service and arguments replaces the earlier one.
            entries[Key(factoryType, name)] = new Entry { Factory = factory, Reuse = reuse };
        }

        Entry GetEntry(Type factoryType, string name, Type serviceType)
        {
            Entry entry;
            if (!entries.TryGetValue(Key(factoryType, name), out entry))
            {
                throw new ResolutionException(serviceType, name);
            }
            return entry;
        }

        static Tuple<Type, string> Key(Type factoryType, string name)
        {
            return Tuple.Create(factoryType, name);
        }
    }
}
