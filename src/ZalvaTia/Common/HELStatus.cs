/*
 * One recorded message: a HELResult code with three strings, name, param and original, which Log
 * fills from its arguments; the constructor replaces the empty-string defaults, even with null.
 */
using System;

namespace ZalvaTia.Common
{
    public class HELStatus
    {
        public HELResult result { get; set; }
        public string name { get; set; } = String.Empty;
        public string param { get; set; } = String.Empty;
        public string original { get; set; } = String.Empty;

        public HELStatus(HELResult result_, string name_, string param_, string original_)
        {
            result = result_;
            name = name_;
            param = param_;
            original = original_;
        }
    }
}
