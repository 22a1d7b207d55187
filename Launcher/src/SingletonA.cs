using System;

/// <summary>
/// Base of the launcher's plain (non-component) singletons: Instance is made once through T's
/// non-public constructor.
/// </summary>
public class SingletonA<T> where T : class
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)Activator.CreateInstance(typeof(T), true);
            }
            return instance;
        }
    }
}
