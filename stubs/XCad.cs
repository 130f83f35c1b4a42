// Stand-in for the xCAD library, which is not served here: it starts no CAD system and
// opens a model file from disk into the SOLIDWORKS stand-in in SolidWorks.cs.
using SolidWorks.Interop.sldworks;
using Xarial.XCad.Documents;
using Xarial.XCad.Documents.Enums;
using Xarial.XCad.Documents.Exceptions;
using Xarial.XCad.Enums;
using Xarial.XCad.SolidWorks;
using Xarial.XCad.SolidWorks.Documents;
using Xarial.XCad.SolidWorks.Enums;

namespace Xarial.XCad.Enums
{
    public enum ApplicationState_e
    {
        Background
    }
}

namespace Xarial.XCad.Documents
{
    public interface IXDocument
    {
    }
}

namespace Xarial.XCad.Documents.Enums
{
    public enum DocumentState_e
    {
        ReadOnly
    }
}

namespace Xarial.XCad.Documents.Exceptions
{
    public class OpenDocumentFailedException : Exception
    {
        public OpenDocumentFailedException(string path) : base($"Cannot open {path}")
        {
        }
    }
}

namespace Xarial.XCad.SolidWorks.Enums
{
    public enum SwVersion_e
    {
        Sw2020
    }
}

namespace Xarial.XCad.SolidWorks.Documents
{
    public interface ISwDocument : IXDocument
    {
        IModelDoc2 Model { get; }
    }

    record SwDocument(IModelDoc2 Model) : ISwDocument;

    public class SwDocuments
    {
    }
}

namespace Xarial.XCad.SolidWorks
{
    public class SwApplication : IDisposable
    {
        public SwDocuments Documents { get; } = new SwDocuments();

        /// <summary>
        /// Does nothing in this stub, unlike xCAD, where Close shuts down the running SOLIDWORKS
        /// session.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public static class SwApplicationFactory
    {
        public static SwApplication Create(SwVersion_e version, ApplicationState_e state)
        {
            // Ignores version and state and starts nothing, unlike xCAD, which launches a
            // SOLIDWORKS session of that version in that state.
            return new SwApplication();
        }
    }
}

namespace Xarial.XCad.Extensions
{
    public static class DocumentsExtension
    {
        // The stand-in never writes a model, so every state opens it read-only.
        public static IXDocument Open(this SwDocuments documents, string path, DocumentState_e state)
        {
            if (!File.Exists(path))
            {
                throw new OpenDocumentFailedException(path);
            }
            return new SwDocument(new ModelDoc2(path));
        }
    }
}
