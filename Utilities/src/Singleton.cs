/*
 * Gives one shared T per closed generic type through Instance. The nested class's static
 * constructor creates the instance; the runtime runs it once, thread-safely, on first access.
 */
namespace Utilities
{
    public class Singleton<T>
        where T : new()
    {
        private Singleton()
        {
        }

        public static T Instance
        {
            get
            {
                return (SingletonCreator.instance);
            }
        }

        private class SingletonCreator
        {
            static SingletonCreator()
            {
                // default(T) is non-null only for value types, and then that default value is
                // stored instead of calling a constructor.
                if (default(T) != null)
                {
                    // It's a value type, use its default value
                    instance = default(T);
                }
                else
                {
                    instance = new T();
                }
            }

            internal static readonly T instance;
        }
    }
}
