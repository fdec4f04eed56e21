/*
 * Builds a DMG segment with a D8-qualified birth date and a gender.
 */
using System;

namespace X12N
{
    public class DMG : Segment
    {
        public DMG(DateTime birthdate, string gender)
        : base("DMG", 1, "D8", 2, birthdate.ToString("yyyyMMdd"), 3, gender)
        {
        }

    }
}
