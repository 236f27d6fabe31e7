/*
 * Lets a module register its dependencies into a Funq container.
 */
using Funq;

namespace pelsaZo.Framework {
    public interface IRegistrar {
        void RegisterDependencies(Container container);
    }
}
