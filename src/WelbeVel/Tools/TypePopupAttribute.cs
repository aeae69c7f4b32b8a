using System;
using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// Inspector only: a string field picked from the names of types derived from BaseType.
    /// </summary>
    public class TypePopupAttribute : PropertyAttribute
    {
        public readonly Type BaseType;

        public TypePopupAttribute(Type baseType)
        {
            BaseType = baseType;
        }
    }
}
