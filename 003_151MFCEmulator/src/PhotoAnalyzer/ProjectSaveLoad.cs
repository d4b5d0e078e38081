/*
 * Saves and loads a project made of XML documents: the profile, the scheme, an optional drawing,
 * and a small descriptor naming the other three. Saving renders each document to a string and
 * wraps it in an SfsFile with a sector-aligned address. The files are then either written side by
 * side or packed into one Zip archive. Loading reads the descriptor first, then the profile, then
 * the scheme built on that profile, and last the drawing, whose objects are joined back to the
 * scheme's entities and links.
 */
using CALLEREX;
using CALLEREX.Description;
using CALLEREX.Serialization;
using PhotoAnalyzerDrawing;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Holds one stored file: its name, start address, byte length and UTF-8 content. Unlike the
    /// other three members, the content field carries no PropertyName attribute.
    /// </summary>
    [NodeName("File")]
    public class SfsFile
    {
        [PropertyName("FileName")]
        public string filename { get; set; }
        [PropertyName("FileAddress")]
        public uint address { get; set; }
        [PropertyName("FileSize")]
        public uint size { get; set; }
        public byte[] file;
    }

    [NodeName("Filesystem")]
    public class SimpleFileSystem
    {
        [PropertyName("Files")]
        public List<SfsFile> filesystem { get; set; } = new List<SfsFile>();
    }

    [NodeName("MfcProject")]
    public class MfcProject
    {
        public MfcProject()
        {

        }

        /// <summary>
        /// Derives the three document names from the project name, so "plant" gives
        /// plant_profile.xml, plant_scheme.xml and plant_drawing.xml.
        /// </summary>
        public MfcProject(string name)
        {
            ProfileFile = name + "_profile.xml";
            SchemeFile = name + "_scheme.xml";
            DrawingFile = name + "_drawing.xml";
        }

        [PropertyName("ProfileFile")]
        public string ProfileFile { get; set; }
        [PropertyName("SchemeFile")]
        public string SchemeFile { get; set; }
        [PropertyName("DrawingFile")]
        public string DrawingFile { get; set; }
    }

    public class ProjectSaveLoad
    {
        private const uint sector_size = 4096;

        /// <summary>
        /// Encodes the text as UTF-8, gives the file the current address, and advances address_ptr
        /// so the next file starts on a 4096-byte boundary.
        /// </summary>
        internal static SfsFile CreateFile(string name, string file, ref uint address_ptr)
        {
            SfsFile sfsfile = new SfsFile();
            uint sizef = (uint)Encoding.UTF8.GetByteCount(file);

            sfsfile.address = address_ptr;
            sfsfile.size = sizef;
            sfsfile.filename = name;
            // Rounds the size up to whole sectors: 100 bytes adds 3996 to give 4096, exactly 4096
            // adds nothing, and 5000 adds 3192 to give 8192.
            sizef += (sizef > sector_size)? sector_size - (sizef % sector_size) : (sector_size - sizef);

            address_ptr += sizef;
            sfsfile.file = Encoding.UTF8.GetBytes(file);

            return sfsfile;
        }

        public static void SaveProjectToString(string projectName, CALLEREX.Logic logic, List<SfsFile> fs, bool zip_file = false)
        {
            SaveProjectToString(projectName, logic, null, fs, zip_file);
        }

        /// <summary>
        /// As above, with the drawing (projectData) as a fourth file; a null projectData leaves it
        /// out.
        /// </summary>
        public static void SaveProjectToString(string projectName, CALLEREX.Logic logic, ProjectData projectData, List<SfsFile> fs, bool zip_file = false)
        {
            // The descriptor is named after the project file without its folder or extension.
            // GetFileNameWithoutExtension returns null only for a null path, which falls back to
            // the temporary project name.
            string filename = System.IO.Path.GetFileNameWithoutExtension(projectName);
            if (filename == null) filename = Constants.TempProjectName;
            MfcProject project = new MfcProject(filename);
            uint pointer = 0;

            // Files are added in a fixed order (profile, scheme, drawing, descriptor), and pointer
            // carries the running address between them. With a null fs, the ?. operator skips the
            // whole call, so no document is rendered and pointer stays 0.
            fs?.Add(CreateFile(project.ProfileFile, __ProfileToXmlString(logic.ProfileDescription), ref pointer));
            fs?.Add(CreateFile(project.SchemeFile, __SchemeToXmlString(logic), ref pointer));
            if (projectData != null)
            {
                fs?.Add(CreateFile(project.DrawingFile, __XElementToStringWithDeclaration(Serializer.SerializeObject(projectData)), ref pointer));
            }
            fs?.Add(CreateFile(filename + Constants.ProjectExtension, __ProjectDescrToXmlString(project), ref pointer));

            // Zipping replaces the list's contents with a single archive entry, so callers see
            // only one file afterwards.
            if (zip_file)
            {
                ZipFs(fs, filename);
            }                
        }

        /// <summary>
        /// Writes a ".mfc" file (Zip: one archive of the project files) or a ".mfcprj" file with the
        /// other project files beside it (Simple).
        /// </summary>
        public static void SaveProject(string projectName, ProjectFileType fileType, Logic logic, ProjectData projectData)
        {
            List<SfsFile> fs = new List<SfsFile>();
            SaveProjectToString(projectName, logic, projectData, fs, fileType == ProjectFileType.Zip);

            // In Zip mode, fs now holds only the archive, which is written to projectName itself.
            // Otherwise each document is written under its own name into the folder that holds
            // projectName.
            if (fileType == ProjectFileType.Zip)
            {
                File.WriteAllBytes(projectName, fs[0].file);
            }
            else
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(projectName));
                foreach (var file in fs)
                {
                    File.WriteAllBytes(Path.Combine(dir, file.filename), file.file);
                }
            }
        }

        public static void LoadProject(string projectName, out Logic logic, out ProfileDescription desc)
        {
            // Performs the same load; the drawing is read and then discarded.
            ProjectData projectData;
            LoadProject(projectName, out logic, out projectData, out desc);
        }

        /// <summary>
        /// The drawing objects come back joined to the loaded logic's entities and links. A project
        /// without a drawing file gives an empty drawing.
        /// </summary>
        public static void LoadProject(string projectName, out Logic logic, out ProjectData projectData, out ProfileDescription desc)
        {
            var fi = new FileInfo(projectName);
            // projectName must be the XML descriptor. The profile and scheme paths come from the
            // names it holds, resolved against the descriptor's folder.
            MfcProject project = (MfcProject)Serializer.DeserializeObject(System.Xml.Linq.XElement.Load(projectName), new SerializerDependecyResolver());
            desc = PhotoAnalyzerDrawing.MfcProfileSaverLoader.LoadProfileFromFile(fi.Directory + "\\" + project.ProfileFile);
            // The scheme is parsed against the profile just loaded, so the profile has to load
            // first.
            logic = PhotoAnalyzerDrawing.MfcProfileSaverLoader.TryInitLogic(fi.Directory + "\\" + project.SchemeFile, desc);

            // A descriptor without DrawingFile, or a drawing file that does not exist, yields a
            // new empty ProjectData instead of an error.
            string drawingPath = project.DrawingFile == null ? null : Path.Combine(fi.DirectoryName, project.DrawingFile);
            projectData = drawingPath != null && File.Exists(drawingPath)
                ? (ProjectData)Serializer.DeserializeObject(XElement.Load(drawingPath), new SerializerDependecyResolver())
                : new ProjectData();

            // The drawing stores only LinkId and EntityId. Each line therefore gets its Link and
            // each block its Entity from the loaded logic, and both ends of a line are pointed
            // back at that line.
            foreach (var o in projectData.DrawingObjects)
            {
                if (o is cDrawingLineForBlock line)
                {
                    line.Link = logic.Link(line.LinkId);
                    line.From.Line = line;
                    line.To.Line = line;
                }
                if (o is cDrawingBlock block)
                {
                    block.Entity = logic.Entity(block.EntityId);
                }
            }
        }

        /// <summary>
        /// Builds a Zip archive in memory with one entry per file, named by its filename. It then
        /// replaces the list's contents with one SfsFile that holds the archive at address 0.
        /// </summary>
        private static void ZipFs(List<SfsFile> fs, string fname)
        {
            byte[] tmp;
            using (var memory = new MemoryStream())
            {
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create))
                {
                    foreach (var node in fs)
                    {
                        using (var sw = new BinaryWriter(archive.CreateEntry(node.filename).Open()))
                        {
                            sw.Write(node.file);
                        }
                    }
                }
                // Read only after the archive is disposed, because ZipArchive writes its central
                // directory when it is disposed.
                tmp = memory.ToArray();
            }

            fs.Clear();

            if (fs != null)
            {
                uint sizef = (uint)tmp.Length;
                fs.Add(new SfsFile()
                {
                    filename = fname + MfcInterconnector.Configuration.MfcProjectExt,
                    address = 0,
                    size = sizef,
                    file = tmp
                });
                sizef += (sizef > sector_size) ? sector_size - (sizef % sector_size) : (sector_size - sizef);
            }
        }

        /// <summary>
        /// XElement.Save writes an XML declaration, which ToString leaves out. The stream is
        /// rewound before it is read back.
        /// </summary>
        private static string __XElementToStringWithDeclaration(XElement e)
        {
            MemoryStream ms = new MemoryStream();
            e.Save(ms);
            ms.Position = 0;
            using (StreamReader reader = new StreamReader(ms))
            {
                return reader.ReadToEnd();
            }
        }

        private static string __ProfileToXmlString(ProfileDescription profile)
        {
            return __XElementToStringWithDeclaration(Serializer.SerializeObject(profile));
        }

        private static string __ProjectDescrToXmlString(MfcProject mfcProject)
        {
            return __XElementToStringWithDeclaration(Serializer.SerializeObject(mfcProject));
        }

        private static string __SchemeToXmlString(Logic logic)
        {
            // SaveLogic disposes its writer and with it ms. The bytes are therefore copied out
            // with ToArray, which still works on a closed MemoryStream, and read from a new
            // stream.
            MemoryStream ms = new MemoryStream();
            PhotoAnalyzerDrawing.MfcProfileSaverLoader.SaveLogic(ms, logic);

            using (StreamReader reader = new StreamReader(new MemoryStream(ms.ToArray())))
            {
                return reader.ReadToEnd();
            }
        }        
    }
}
