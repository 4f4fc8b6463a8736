/*
 * Declares a plain class that holds one Unity-serialized list of Unity object references.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FullInspector {
    public class fiObject {
        /// <summary>
        /// SerializeField makes Unity serialize this private list; Object here resolves to
        /// UnityEngine.Object.
        /// </summary>
        [SerializeField]
#pragma warning disable 0414 // Field 'Foo' is assigned but its value is never used.
        private List<Object> _objectReferences;
#pragma warning restore 0414
    }
}
