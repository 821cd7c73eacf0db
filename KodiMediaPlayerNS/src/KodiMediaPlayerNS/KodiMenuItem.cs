/*
 * Holds the data for one menu entry (primary and secondary labels, icon, two integer IDs, a file
 * reference, a watched flag and a resume point) and orders entries by primary label, so arrays or
 * lists of them can be sorted with the default comparer.
 */
using System;

namespace KodiMediaPlayerNS
{
    public class KodiMenuItem :IComparable
    {
        private string _L1;
        private string _L2;
        private string _icon;
        private int _GotoMenuID;
        private int _ID;
        private string _file;
        private bool _watched;
        private double _resumePoint;
               
            /// <summary>
            /// Virtual so a subclass can override it; CompareTo reads this property, so an override
            /// also changes sort order.
            /// </summary>
            public virtual  string     Label      { get { return _L1;}
                                set { _L1 = value; }
                        }      
            public          string     SecondaryLabel      { get { return _L2;}
                                set { _L2 = value; }
                        }
            public          string     icon      { get { return _icon;}
                                set { _icon = value; }
                        }
            public          int         GoToMenuID      { get { return _GotoMenuID;}
                                        set { _GotoMenuID = value; }
                            }
            public          int         ID      { get { return _ID;}
                                        set { _ID = value; }
                            }
            public          string      File    { get { return _file;}
                                        set { _file = value; }
                            }

            public          bool        watched      { get { return _watched;}
                                                set { _watched = value; }
                                        }
            public          double      resumePoint { get { return _resumePoint; }
                                                        set { _resumePoint = value; }
                                                    }                    
           
        #region IComparable Members
        public int CompareTo(object o)
        {
            KodiMenuItem c = o as KodiMenuItem;
            if (c == null)
                throw new ArgumentException("o is not an KodiMenuItem object.");
            // Uses culture-sensitive string comparison, so "apple" sorts before "Banana". A null
            // Label here throws NullReferenceException, while a null Label only on c sorts c
            // first.
            return this.Label.CompareTo(c.Label);
        }

        #endregion


    }
}
