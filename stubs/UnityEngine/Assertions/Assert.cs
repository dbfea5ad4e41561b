// Stand-in for the Unity engine (UnityEngine.Assertions): Assert, whose failed checks throw AssertionException. Written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    /// <summary>
    /// These checks always run here, unlike Unity, whose Assert methods are marked Conditional on
    /// UNITY_ASSERTIONS and drop out of builds without that symbol.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message)
        {
            if (!condition) throw new AssertionException("Value was False", message);
        }

        public static void AreEqual<T>(T expected, T actual) => AreEqual(expected, actual, null);
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
                throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        public static void IsNotNull(object value) => IsNotNull(value, null);
        public static void IsNotNull(object value, string message)
        {
            if (value == null || (value is Object o && o == null)) throw new AssertionException("Value was Null", message);
        }
    }
}
