/*
 * Contract for objects sharing one camera focus point, where a notification names the single
 * observer that should be focused.
 */
using MibeFen.com.MiteZa.Common.Miscellaneous;

namespace TrustYourDoctor.Runtime.ListPaper
{
    public interface IMultiFocusPointObserver : IPriority
    {
        int orderInPriority { get; }
        bool IsFocused { get; set; }
        void Focus();
        void UnFocus();
        int IPriority.Priority => orderInPriority;

        /// <summary>
        /// The named observer focuses and every other one unfocuses; passing null unfocuses all of
        /// them.
        /// </summary>
        public void OnNotified(IMultiFocusPointObserver argObserver)
        {
            if (argObserver == this)
            {
                Focus();
            }
            else
            {
                UnFocus();
            }
        }
    }
}
