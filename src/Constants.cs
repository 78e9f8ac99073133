// ReSharper disable once CheckNamespace
namespace LegacyOfSinRefactor {
    public static class Constants {
#region Cache

        /// <summary>
        /// Shared pointer input used by RaycastUtility to build mouse rays. It is a public,
        /// non-readonly static, so other code can replace it.
        /// </summary>
        public static IPointerInputService PointerInputService = new LegacyPointerInputService();

#endregion
    }
}
