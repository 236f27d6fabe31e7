/*
 * Client entry point to bootstrap the local database and synchronize or resynchronize a service;
 * omitting tablesToSynchronize passes null.
 */
using System.Collections.Generic;

namespace pelsaZo.Synchronization
{
    public interface IClientSynchronizationController
    {
        bool BootstrapDatabase();
        void Synchronize(int serviceId, List<string> tablesToSynchronize = null);
        void RunResynchronize(int serviceId);
    }
}
