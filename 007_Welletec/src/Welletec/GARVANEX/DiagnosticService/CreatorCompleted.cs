/*
 * A plain data class holding two directories, a request flag and error text, with no logic of its
 * own.
 */
using System.IO;
using System;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class CreatorCompleted
    {
        public DirectoryInfo ReportDir { get; set; }

        public DirectoryInfo UserAppdataPath { get; set; }

        public bool IsUponRequest { get; set; }

        public String ErrorInformation { get; set; }
    }
}
