/*
 * Declares a list entry renderer whose subclasses accept Selected and Grayed flags.
 */
using Valvador;

namespace BRIDEREN
{
    public abstract class ListItem : DataRenderer
    {
        public abstract bool Selected { set; }
        public abstract bool Grayed { set; }
    }
}
