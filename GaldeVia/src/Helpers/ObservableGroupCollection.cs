/*
 * Wraps one LINQ group as an observable collection of its items that also exposes the group's key,
 * so grouped results can be bound.
 */
using GaldeVia.Helpers;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace GaldeVia.Helpers
{
    public class ObservableGroupCollection<S,T> : ObservableCollection<T> {
        private readonly S _key;

        public ObservableGroupCollection(IGrouping<S, T> group) : base(group) {
            _key = group.Key;
        }

        public S Key {
            get { return _key; }
        }
    }
}
