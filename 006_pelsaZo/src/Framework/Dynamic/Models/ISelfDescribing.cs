/*
 * Exposes a type's property descriptors, plus a call to seal its description.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace pelsaZo.Framework.Dynamic.Models {
    public interface ISelfDescribing {
        void SealTypeDescription();
        IEnumerable<PropertyDescriptor> Properties { get; }

    }
}
