// Small working replacement for Unity Atoms' BaseAtoms (UnityAtoms.BaseAtoms), which no registry here
// serves: serializable references holding a Value, and a list of GameObjects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityAtoms.BaseAtoms {
    [Serializable]
    public class AtomReference<T> {
        public T Value;
    }

    [Serializable]
    public class FloatReference : AtomReference<float> {
        public FloatReference() { }
        public FloatReference(float value) => Value = value;
    }

    [Serializable] public class IntReference : AtomReference<int> { }
    [Serializable] public class BoolReference : AtomReference<bool> { }
    [Serializable] public class StringReference : AtomReference<string> { }
    [Serializable] public class GameObjectReference : AtomReference<GameObject> { }

    /// <summary>An asset in Unity Atoms, so copies of a prefab share it.</summary>
    public class GameObjectValueList : UnityEngine.Object {
        private readonly List<GameObject> _list = new();
        public GameObject this[int index] => _list[index];
        public void Add(GameObject item) => _list.Add(item);
    }
}
