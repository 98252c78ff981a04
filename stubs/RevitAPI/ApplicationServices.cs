// Stand-in for RevitAPI (Autodesk.Revit.ApplicationServices and Autodesk.Revit.Creation), not
// Revit's own assembly: the session that holds the open documents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public ControlledApplication()
        {
            // These are fixed values in this stub, where Revit reports the release and build that
            // is running.
            VersionNumber = "2020";
            VersionBuild = "20.0.0.377";
            VersionName = "Autodesk Revit 2020";
        }
        public string VersionNumber { get; set; }
        public string VersionBuild { get; set; }
        public string VersionName { get; set; }
    }

    public class Application
    {
        private readonly List<Document> _documents = new List<Document>();
        private readonly Dictionary<string, DefinitionFile> _sharedParameterFiles = new Dictionary<string, DefinitionFile>();

        public Application(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
            Create = new Autodesk.Revit.Creation.Application();
            Username = Environment.UserName;
            SharedParametersFilename = string.Empty;
        }

        internal ControlledApplication ControlledApplication { get; private set; }
        public Autodesk.Revit.Creation.Application Create { get; private set; }
        public string Username { get; set; }
        public DocumentSet Documents { get { return new DocumentSet(_documents); } }
        public string SharedParametersFilename { get; set; }

        /// <summary>The document the user works in (the stand-in's own).</summary>
        public Document ActiveDocument { get; set; }

        /// <summary>Opens a model file of the stand-in (see ModelFile).</summary>
        public Document OpenDocumentFile(string fileName)
        {
            Document doc = ModelFile.Open(this, fileName);
            _documents.Add(doc);
            return doc;
        }

        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            return OpenDocumentFile(((FilePath)modelPath).Path);
        }

        /// <summary>
        /// The shared parameter file named by SharedParametersFilename, or null when that file does
        /// not exist.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            string name = SharedParametersFilename;
            // Revit parses the groups and definitions that the file holds. The stub never reads
            // the file: a DefinitionFile starts empty and is kept in memory per full path, so
            // groups created earlier come back on the next call.
            if (string.IsNullOrEmpty(name) || !File.Exists(name))
                return null;
            DefinitionFile file;
            if (!_sharedParameterFiles.TryGetValue(Path.GetFullPath(name), out file))
                _sharedParameterFiles[Path.GetFullPath(name)] = file = new DefinitionFile(name);
            return file;
        }

        internal void AddDocument(Document document) { if (!_documents.Contains(document)) _documents.Add(document); }

        internal void CloseDocument(Document document)
        {
            _documents.Remove(document);
            if (ActiveDocument == document) ActiveDocument = null;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public CategorySet NewCategorySet() { return new CategorySet(); }
        public TypeBinding NewTypeBinding(CategorySet categorySet) { return new TypeBinding(categorySet); }
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }
    }
}
