/*
 * Merges a model's reflected properties with its dynamic ones.
 */
using System.ComponentModel;
using System.Linq;

namespace pelsaZo.Framework.Dynamic.Models
{
    class ModelTypeDescriptor : CustomTypeDescriptor
    {
        private readonly ISelfDescribing _model;

        /// <summary>
        /// The base descriptor comes from the default object provider, so it reflects the compiled
        /// properties without going back through ModelTypeDescriptionProvider.
        /// </summary>
        public ModelTypeDescriptor(ISelfDescribing model)
            : base(TypeDescriptor.GetProvider(typeof(object)).GetTypeDescriptor(model.GetType(), model))
        {
            _model = model;
        }


        public override PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(
                         base.GetProperties().Cast<PropertyDescriptor>().Union(_model.Properties).ToArray());
        }
    }
}
