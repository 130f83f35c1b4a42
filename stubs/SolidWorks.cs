// Stand-in for the SOLIDWORKS API, a CAD system that cannot run here. A model is a plain
// file with one configuration, Default; an assembly (.sldasm) lists the paths of its
// components, one a line, relative to its own folder.
namespace SolidWorks.Interop.sldworks
{
    public interface IModelDoc2
    {
    }

    public class ModelDoc2 : IModelDoc2
    {
        public ModelDoc2(string path)
        {
            Extension = new ModelDocExtension(path);
        }

        public ModelDocExtension Extension { get; }

        public ConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();
    }

    public class ConfigurationManager
    {
        public Configuration ActiveConfiguration { get; } = new Configuration();
    }

    public class Configuration
    {
        public string Name { get; } = "Default";
    }

    public class ModelDocExtension
    {
        private readonly string path;

        public ModelDocExtension(string path)
        {
            this.path = path;
        }

        public PackAndGo GetPackAndGo()
        {
            return new PackAndGo(Path.GetFullPath(path));
        }

        // Copies each document to its save-to name, making the folders: one status a document, 0 when saved, 1 when not.
        public int[] SavePackAndGo(PackAndGo packAndGo)
        {
            packAndGo.GetDocumentSaveToNames(out object documents, out object targets);
            string[] from = (string[])documents;
            string[] to = (string[])targets;
            int[] statuses = new int[from.Length];
            for (int i = 0; i < from.Length; i++)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(to[i]));
                    File.Copy(from[i], to[i], true);
                }
                catch (IOException)
                {
                    statuses[i] = 1;
                }
            }
            return statuses;
        }
    }

    public class PackAndGo
    {
        private readonly string model;
        private string folder;

        public PackAndGo(string model)
        {
            this.model = model;
        }

        public bool IncludeDrawings { get; set; }

        public bool IncludeSimulationResults { get; set; }

        public bool IncludeToolboxComponents { get; set; }

        public bool FlattenToSingleFolder { get; set; }

        public bool SetSaveToName(bool setFolder, string name)
        {
            folder = name;
            return true;
        }

        // The model, its components and, while IncludeDrawings is set, the drawing beside each, once each.
        public bool GetDocumentSaveToNames(out object documents, out object targets)
        {
            var found = new List<string>();
            Add(model, found);
            documents = found.ToArray();
            targets = found.Select(d => Path.Combine(folder, FlattenToSingleFolder ? Path.GetFileName(d) : Path.GetRelativePath(Path.GetDirectoryName(model), d))).ToArray();
            return true;
        }

        private void Add(string document, List<string> found)
        {
            if (found.Contains(document))
            {
                return;
            }
            found.Add(document);
            string drawing = Path.ChangeExtension(document, ".slddrw");
            if (IncludeDrawings && File.Exists(drawing))
            {
                Add(drawing, found);
            }
            if (Path.GetExtension(document).Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string line in File.ReadAllLines(document).Where(l => l.Trim() != ""))
                {
                    Add(Path.GetFullPath(line.Trim(), Path.GetDirectoryName(document)), found);
                }
            }
        }
    }
}
