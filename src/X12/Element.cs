/*
 * Base element that carries a type code, "AN" unless set, and renders empty text.
 */
using System;

namespace X12
{
    public class Element
    {
        public String Type = "AN"; 
        public virtual string AsText() { return ""; }
    }
}
