/*
 * Plain data for grouped error reports: a header plus a list of errors, each holding status,
 * source, expected and actual text; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace GuiUtils.Test
{
    public class ErrorsGroup
    {
        public ErrorsGroup()
        {
            Errors = new List<Error>();
        }

        public string Header { get; set; }

        public List<Error> Errors { get; set; }
    }

    public class Error
    {
        public string Status { get; set; }

        public string Source { get; set; }

        public string ExpectedValue { get; set; }

        public string ActualValue { get; set; }
    }
}
