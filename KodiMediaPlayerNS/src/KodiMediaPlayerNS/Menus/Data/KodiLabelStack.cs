using System.Collections.Generic;

namespace KodiMediaPlayerNS.Menus.Data
{
    /// <summary>
    /// Back-stack of menu label and title pairs; the most recently pushed pair is the current menu
    /// and comes off first.
    /// </summary>
    public class KodiLabelStack
        {
        // Instance Variables
        private Stack<Tuple<string, string>> MenuItems = new Stack<Tuple<string, string>>();

        // Constructor
        public KodiLabelStack() {}

        /// <summary>
        /// Gets the Count of the Stack
        /// </summary>
        public int Count
        {
            get { return this.MenuItems.Count; }
        }

        /// <summary>
        /// Pushes the Label and Title Values onto the Stack
        /// </summary>
        /// <param name="label">The Label Value</param>
        /// <param name="title">The Title Value</param>
        public void Push(string label, string title)
        {
            if (label == null)
            {
                // A null label is stored as an empty string, but the title is required only in
                // this branch; a null title with a non-null label is pushed unchanged.
                if (title == null) throw new System.NullReferenceException("Menu title cannot be null.");
                
                this.MenuItems.Push(new Tuple<string, string>("", title));
            }
            else this.MenuItems.Push(new Tuple<string, string>(label, title));
        }

        /// <summary>
        /// Pops the Item off the Stack
        /// </summary>
        /// <returns>Returns a Tuple of string,string</returns>
        public Tuple<string, string> Pop()
        {
            // Throws InvalidOperationException from the underlying Stack when Count is zero, so
            // callers must check Count first.
            return this.MenuItems.Pop();
        }

        /// <summary>
        /// Clears the Stack
        /// </summary>
        public void Clear()
        {
            if (this.Count <= 0) return;
            
            this.MenuItems.Clear();
        }
    }
}
