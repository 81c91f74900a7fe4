using System;

namespace Yoonity
{
    public static class ActionExtensions
    {
        /// <summary>Calls the action; a null action does nothing.</summary>
        public static void Fire(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
