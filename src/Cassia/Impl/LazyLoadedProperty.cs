/*
 * Wraps a loader delegate so that its value is computed on the first read of Value and cached for
 * later reads.
 */
namespace Cassia.Impl
{
    public class LazyLoadedProperty<T>
    {
        private bool _loaded;
        private readonly PropertyLoader<T> _loader;
        private T _value;

        public LazyLoadedProperty(PropertyLoader<T> loader)
        {
            _loader = loader;
        }

        public T Value
        {
            get
            {
                if (!_loaded)
                {
                    // If the loader throws, _loaded stays false and the next read calls the loader
                    // again.
                    _value = _loader();
                    _loaded = true;
                }

                return _value;
            }
        }
    }

}
