/*
 * Holds a feedback flag, a list of modules with a separate HasModules flag, and a callback string.
 */
using System.Collections.Generic;

namespace QuadaFen.Models
{
    public class Feedback
    {
        public bool IsFeedback { get; set; }

        public List<Module> Modules { get; set; }
        public bool HasModules { get; set; }

        public string CallbackString { get; set; }
    }
}
