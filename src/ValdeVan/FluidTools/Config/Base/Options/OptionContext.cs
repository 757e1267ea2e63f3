/*
 * Supplies the minimal ITypeDescriptorContext that GenericOption passes to type converters,
 * exposing the option's current value as Instance. Container and PropertyDescriptor are never set
 * and stay null, and no services are offered. Change notification does nothing, and
 * OnComponentChanging always allows the change.
 */
using System;
using System.ComponentModel;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class OptionContext<T> : ITypeDescriptorContext, IServiceProvider
    {
        #region ITypeDescriptorContext members

        public IContainer Container
        {
            get;
            private set;
        }

        public object Instance
        {
            get;
            private set;
        }

        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get;
            private set;
        }

        #endregion
        #region IServiceProvider members

        public object GetService( Type serviceType )
        {
            return null;
        }

        #endregion

        public OptionContext( T value )
        {
            this.Instance = value;
        }
    }
}
