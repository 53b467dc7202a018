using System;
using System.Runtime.CompilerServices;

namespace InstInterface.Requirements
{
    public abstract class ProductRequirement : IEquatable<ProductRequirement>
    {
        public abstract string Name { get; }

        /// <summary>
        /// This is false until Define sets it, so a Define that throws leaves the requirement
        /// unavailable. The caller sets the properties and then calls Define.
        /// </summary>
        public bool IsAvailable { [MethodImpl(MethodImplOptions.NoInlining)] get { return isAvailable; } }
        public bool IsWarning { [MethodImpl(MethodImplOptions.NoInlining)] get { return isWarning; } }
        public string WarningText { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] protected set; }
        public string ExternalLink { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] protected set; }
        public bool NeedReboot { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] protected set; }
        public bool BreakProccess { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] protected set; }
        public bool NoAddSoftware { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        protected bool isAvailable, isWarning;

        /// <summary>
        /// Выполняет вычисления для определения необходимости установки продкута, и устанавливает свойства
        /// WarningText, ExternalLink, NeedReboot, BreakProccess, NoAddSoftware
        /// </summary>
        public abstract void Define();

        /// <summary>
        /// Сравнивает Name этого объекта с Name другого объекта.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(ProductRequirement other)
        {
            // Two requirements are equal when their Name values match. A null argument throws.
            // GetHashCode and Equals(object) are not overridden, so hash-based collections still
            // compare by reference.
            return Name == other.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ProductRequirement()
        {
        }
    }
}
