/*
 * Record bundling the job and material entry lists for one submission.
 */
using Cyrodor.Domain.Models;
using System.Collections.Generic;

namespace Cyrodor.Domain.Dtos
{
    public record SubmissionEntry
    {
        public List<JobEntry> JobEntries { get; init; }
        public List<MaterialEntry> MaterialEntries { get; init; }

        /// <summary>
        /// Both lists start empty rather than null, though an object initializer may still replace
        /// them.
        /// </summary>
        public SubmissionEntry()
        {
            JobEntries = new List<JobEntry>();
            MaterialEntries = new List<MaterialEntry>();
        }
    }
}
