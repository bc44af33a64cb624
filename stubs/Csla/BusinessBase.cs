// Stand-in for the members of CSLA .NET (Csla.Core.BusinessBase, PropertyInfo<T>, SingleCriteria<T,V>)
// that the program calls. CSLA is not served by any registry here; this keeps property values per
// object and raises PropertyChanged, and nothing more.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla
{
    public interface IPropertyInfo
    {
        string Name { get; }
    }

    public class PropertyInfo<T> : IPropertyInfo
    {
        public PropertyInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SingleCriteria<B, C>
    {
        public SingleCriteria(C value)
        {
            Value = value;
        }

        public C Value { get; private set; }
    }

    namespace Core
    {
        public class FieldDataManager
        {
            internal readonly Dictionary<IPropertyInfo, object> Wartosci = new Dictionary<IPropertyInfo, object>();

            public bool FieldExists(IPropertyInfo property)
            {
                return Wartosci.ContainsKey(property);
            }
        }

        public abstract class BusinessBase : INotifyPropertyChanged
        {
            private FieldDataManager _fieldManager = new FieldDataManager();

            public event PropertyChangedEventHandler PropertyChanged;

            protected FieldDataManager FieldManager
            {
                get { return _fieldManager; }
            }

            /// <summary>
            /// Returns the info without registering it, unlike CSLA, which adds it to the type's
            /// registered properties.
            /// </summary>
            protected static PropertyInfo<P> RegisterProperty<P>(Type objectType, PropertyInfo<P> info)
            {
                return info;
            }

            protected P GetProperty<P>(PropertyInfo<P> property)
            {
                object wartosc;
                return _fieldManager.Wartosci.TryGetValue(property, out wartosc) ? (P)wartosc : default(P);
            }

            protected void LoadProperty<P>(PropertyInfo<P> property, P value)
            {
                _fieldManager.Wartosci[property] = value;
            }

            /// <summary>
            /// Only stores the value and raises PropertyChanged; CSLA also checks write
            /// authorization, marks the object dirty and runs business rules.
            /// </summary>
            protected void SetProperty<P>(PropertyInfo<P> property, P value)
            {
                if (FieldManager.FieldExists(property) && Equals(GetProperty(property), value)) return;
                LoadProperty(property, value);
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(property.Name));
            }

            protected void MarkAsChild()
            {
                // Nothing here depends on an object being a child of a list.
            }
        }
    }
}
