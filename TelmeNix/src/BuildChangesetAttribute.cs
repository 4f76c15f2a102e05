using System;

namespace TelmeNix
{
    /// <summary>
    /// Assigns a changeset id to an assembly during a build.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class BuildChangesetAttribute : Attribute
    {
        /// <summary>
        /// Gets the changeset id.
        /// </summary>
        public string ChangesetId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildChangesetAttribute"/> class.
        /// </summary>
        /// <param name="changesetId">The changeset id.</param>
        public BuildChangesetAttribute(string changesetId)
        {
            // Stored exactly as given, with no validation. AttributeUsage allows at most one such
            // attribute per assembly.
            ChangesetId = changesetId;
        }
    }
}
