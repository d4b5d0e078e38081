/*
 * Holds a project's profile, project data and logic document together as one snapshot.
 */
using System.Xml;
using System.Xml.Linq;

namespace PhotoAnalyzer
{
    public class ProjectMemento
    {
        public XElement Profile
        {
            get;
            private set;
        }

        public XElement ProjectData
        {
            get;
            private set;
        }

        public XmlDocument Logic
        {
            get;
            private set;
        }

        public ProjectMemento(XElement profile, XElement projectData, XmlDocument logic)
        {
            Profile = profile;
            ProjectData = projectData;
            Logic = logic;
        }

        /// <summary>
        /// True when any one of the three parts is missing, not only when all of them are.
        /// </summary>
        public bool IsEmpty()
        {
            return Profile == null || ProjectData == null || Logic == null;
        }
    }
}
