/*
 * Lazily creates one shared T on first access, using a double-checked lock so concurrent first
 * reads create only one instance.
 */
using System;

public class NormalSingleton<T> where T : new()
{
    private static T instance;

    private static readonly object objlock = new object();

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                lock (objlock)
                {
                    if (instance == null)
                    {
                        instance = Activator.CreateInstance<T>();
                    }
                }
            }
            return instance;
        }
    }
}
