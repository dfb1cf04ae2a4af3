// Replacement for the outside library Malee's reorderable list: a serializable list whose order is set in the
// inspector (here by the host), read by Count, index and enumeration; the attribute only marks it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T> : List<T> { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : PropertyAttribute { }
}
