/*
 * Contract for sending one log entry made of named object values, together with a separate
 * dictionary of string entries for files.
 */
using System.Collections.Generic;

namespace velvivan.Libraries.FrontLogger
{
    public interface IWebLogger
    {
        void DoRegisterLogEntry(Dictionary<string,
            object> data, Dictionary<string,
                string> files);
    }
}
