/*
 * Keeps a small state machine that, once reset, stays between 0 and 11 under the transitions
 * shown, plus a helper that clamps a value minus two into 0 to 3.
 */
using System.Runtime.CompilerServices;

namespace StateModel
{
    internal abstract partial class StateHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetPosState(uint value)
        {
            // Unsigned subtraction makes inputs 0 and 1 wrap to large values, so they also return
            // 3; 2 gives 0 and 9 gives 3.
            value -= 2;
            if (value < 4)
                return value;
            return 3;
        }
        
        public struct StateMachine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Reset() { state = 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RunTransitions()
            {
                // Values 0 to 3 become 0, 4 to 9 drop by 3 and 10 or more drop by 6, so 5 becomes
                // 2 and 11 becomes 5.
                if (state < 4)
                    state = 0;
                else if (state < 10)
                    state -= 3;
                else
                    state -= 6;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetStateAfterMatch() { state = (uint)((state < 7) ? 7 : 10); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetStateAfterShortRep() { state = (uint)((state < 7) ? 9 : 11); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetStateAfterLongRep() { state = (uint)((state < 7) ? 8 : 11); }
            /// <summary>
            /// Below 7 is the same split the three SetStateAfter methods test.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsLiteralState() { return state < 7; }
            public uint state;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StateHelper()
        {
        }
    }
}
