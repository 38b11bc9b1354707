/*
 * Carries a vacate letter's text and its attachments, each attachment having a display name and a
 * stored file name.
 */
using System.Collections.Generic;

namespace GaldeVia.Models
{
    public class VacateLetterModel
    {
        public string Contents { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is never null unless it is replaced.
        /// </summary>
        public List<VTAttachment> attachments = new List<VTAttachment>();
    }

    public class VTAttachment
    {
        public string ReadableName { get; set; }
        public string PersistingFileName { get; set; }
    }
}
