/*
 * Bundles a project's profile, file type, name and unsaved-changes flag. Because this is a struct,
 * assignment copies it, so setting UnsavedChanges on a copy leaves the original unchanged.
 */
using CALLEREX.Description;


namespace PhotoAnalyzer
{
    public struct ProjectDescription
    {
        public ProfileDescription Profile
        {
            get;
            set;
        }

        public ProjectFileType FileType
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public bool UnsavedChanges
        {
            get;
            set;
        }

        public ProjectDescription(ProfileDescription profile,
                                  ProjectFileType projectFileType,
                                  string projectName,
                                  bool unsavedChanges)
        {
            Profile = profile;
            FileType = projectFileType;
            Name = projectName;
            UnsavedChanges = unsavedChanges;
        }

        /// <summary>
        /// Returns a new value on each call: no profile, no name, the default file type from
        /// Constants, and no unsaved changes.
        /// </summary>
        public static ProjectDescription Empty
        {
            get
            {
                return new ProjectDescription(null, Constants.DefaultProjectFileType, null, false);
            }
        }
    }
}
