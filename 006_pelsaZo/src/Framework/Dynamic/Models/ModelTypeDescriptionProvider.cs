/*
 * For a non-null instance, seals the model's dynamic properties and wraps it in
 * ModelTypeDescriptor; type-only requests get null, and the instance must implement
 * ISelfDescribing.
 */
using System;
using System.ComponentModel;

namespace pelsaZo.Framework.Dynamic.Models
{
    public class ModelTypeDescriptionProvider : TypeDescriptionProvider
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        { 
            if(instance != null){
                var model = (ISelfDescribing)instance;
                
                model.SealTypeDescription();

                return new ModelTypeDescriptor(model);
            } 
            return null;
        }
    }
}
