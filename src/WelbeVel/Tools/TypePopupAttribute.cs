using System;
using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// Inspector only: a string field picked from the names of types derived from baseType.
    /// </summary>
    public class TypePopupAttribute : PropertyAttribute
    {
        public TypePopupAttribute(Type baseType)
        {
        }
    }
}
