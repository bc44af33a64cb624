// Stand-in for CSLA .NET's BusinessListBase<T,C>: a binding list of child objects, which raises
// ListChanged for additions, removals and (through BindingList) the children's PropertyChanged.
using System;
using System.ComponentModel;

namespace Csla
{
    [Serializable]
    public abstract class BusinessListBase<T, C> : BindingList<C>
        where T : BusinessListBase<T, C>
        where C : Core.BusinessBase
    {
    }
}
