using System;
using System.Collections.Generic;
using System.Resources;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Basisklasse (abstract) von Screen-Elementen.
    /// </summary>
    [Serializable]
    public abstract class ScreenElement
    {
        /// <summary>
        /// Objekte (z.B. Buttons), die innerhalb diesen Elements (z.B. "Menü") definiert sind.
        /// </summary>
        public List<ScreenElement> Elements { get; private set; }

        /// <summary>
        /// Gibt an, ob die darüberliegenden ScreenElement Objekte (Buttons, Menüeinträge) 
        /// diese Objekte übernehmen dürfen.
        /// </summary>
        public bool Containable { get; protected set; }


        /// <summary>
        /// Name des Screen-Elements. Button, Menüeintrag.
        /// </summary>
        public virtual string Name { get; set; }

        public Position Position { get; set; }

        /// <summary>
        /// Standard-Konstruktor
        /// </summary>
        protected ScreenElement()
        {
            // Elements is only assigned here, so it is never null for any derived element; nested
            // elements are added to this list, not swapped for a new one.
            Elements = new List<ScreenElement>();
        }

        public override string ToString()
        {
            // A whitespace-only Name counts as set and is returned unchanged.
            return string.IsNullOrEmpty(Name) ? "<unbenannt>" : Name;
        }
    }


    /// <summary>
    /// Screen-Button beschreiben, der zur Verfügung steht.
    /// </summary>
    public class ScreenFunction : ScreenElement
    {
        public override string Name { get; set; }

        /// <summary>
        /// Ziel-URL, der aufgerufen wird. Später auch URL-Methoden, wie obj://actionManager/cmdEdit.
        /// </summary>
        public string Text { get; set; }

        public string Shortcut { get; set; }

        /// <summary>
        /// Gibt an, ob die Durchgestrichen werden sollen, wenn man SHIFT drückt.
        /// </summary>
        public bool Shift { get; set; }

        /// <summary>
        /// Icon, der auf der Button angezeigt wird.
        /// </summary>
        public ResourceIcon Icon { get; set; }

        /// <summary>
        /// Besagt, dass das ActionButton in einem Tab immer aktiv und nicht abhängig von der Entität ist. 
        /// ACHTUNG: es werden nur die ELVAZO-Tab-Events abgefangen, wenn diese Einstellung aktiv ist. 
        /// </summary>
        public bool DisplayAlways { get; set; }

        /// <summary>
        /// Gibt an, ob die Aktion im Popup-Bereich eingebunden wird. (Event, aber ohne die Signaleinstellungen)
        /// </summary>
        public bool IsPopup { get; set; }
        
        public override string ToString()
        {
            return (string.IsNullOrEmpty(Name) ? "" : Name + ": ") + Text + (IsPopup ? "[Popup]" : "[Function]");
        }

        /// <summary>
        /// Containable is not set here, so a ScreenFunction keeps the default false.
        /// </summary>
        public ScreenFunction() : base()
        {
        }
    }

    /// <summary>
    /// Gemerkte Leserauswahl.
    /// </summary>
    public class ScreenFunctionSearch : ScreenFunction
    {
        /// <summary>
        /// Gibt an, ob der alternative Aktionscode aufgerufen werden soll.
        /// Source_Alt, Destination_Alt statt Source, Destination.
        /// </summary>
        public bool AlternateActions {get;set;}
    }
}
