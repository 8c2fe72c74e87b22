/*
 * Provides a lazily created singleton for each type: the first read of Instance builds T through
 * its parameterless non-public constructor and sets isActive.
 */
using System;
using System.Reflection;

namespace XFramework
{
	public abstract class XSingleton<T> where T: XSingleton<T>
	{
		protected static T instance;		
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					isActive = true;
					// Public constructors are excluded, so T must declare a non-public
					// parameterless one or the getter throws.
					ConstructorInfo[] listCtor = typeof(T).GetConstructors(BindingFlags.NonPublic|BindingFlags.Instance);
					ConstructorInfo ctor = Array.Find(listCtor, (ConstructorInfo c) => {
						return c.GetParameters().Length == 0;
					});
					if (ctor == null)
						throw new Exception("Non-public ctor() not found!");
					instance = ctor.Invoke(null) as T;
				}
				return instance;
			}
		}
		
		public static bool isActive = false;
		
		protected XSingleton()
		{
		}

		public virtual void Create()
		{

		}
	}
}
