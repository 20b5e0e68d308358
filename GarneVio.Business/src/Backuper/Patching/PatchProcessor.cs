/*
 * Shared base for patch reading and writing: it holds the patch file description and the stream
 * that subclasses open, and closes that stream on Dispose.
 */
namespace GarneVio.Business.Backuper.Patching
{
    using System;
    using System.IO;

    public class PatchProcessor : IDisposable
    {
        protected readonly PatchFile patchFile;
        protected internal Stream patchStream;

        public PatchProcessor(PatchFile file)
        {
            patchFile = file;
        }

        public void Dispose()
        {
            if (patchStream != null)
                patchStream.Close();
        }
    }
}
