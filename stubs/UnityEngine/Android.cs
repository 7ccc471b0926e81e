/*
 * Stand-in for Unity's bridge to the Android Java side (AndroidJavaClass, AndroidJavaObject,
 * AndroidJavaRunnable). A Java class name resolves to the C# class of the same full name, which is
 * where the Java side's stand-ins live (stubs/Android); calls go to its methods by name.
 */
using System;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        internal object instance;
        internal Type type;

        internal AndroidJavaObject(object instance)
        {
            this.instance = instance;
            type = instance.GetType();
        }

        protected AndroidJavaObject(Type type) { this.type = type; }

        public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(instance, methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(null, methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            FieldInfo field = type.GetField(fieldName, flags);
            object value = field != null ? field.GetValue(null) : type.GetProperty(fieldName, flags)?.GetValue(null);
            if (field == null && type.GetProperty(fieldName, flags) == null) throw new Exception("java.lang.NoSuchFieldError: " + fieldName);
            return Wrap<T>(value);
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }

        internal static Type Resolve(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(className);
                if (t != null) return t;
            }
            throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        object Invoke(object target, string methodName, object[] args)
        {
            args = Unwrap(args ?? new object[0]);
            // Matches by name, parameter count and static-ness only, and takes the first hit,
            // where Unity picks the Java method by a signature built from the argument types.
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                if (m.Name == methodName && m.GetParameters().Length == args.Length && m.IsStatic == (target == null))
                {
                    try { return m.Invoke(target, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                }
            // A plain Exception with a Java-style message, where Unity throws an
            // AndroidJavaException.
            throw new Exception("java.lang.NoSuchMethodError: " + methodName);
        }

        static object[] Unwrap(object[] args)
        {
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++) result[i] = args[i] is AndroidJavaObject o ? o.instance : args[i];
            return result;
        }

        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Resolve(className)) { }
    }
}
