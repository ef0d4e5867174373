// Stand-in for the maker's loader of the activation engine. The engine is the stand-in in
// ActBrickWrapper.cs; it is initialized while its storage folder is usable.
using System;
using ActBrickDotNetWrapper;

namespace JaldeMex.FloatingLicensing.ActBrick
{
    public class CommonLoadBrick : IDisposable
    {
        public CommonLoadBrick(bool verifySignature)
        {
        }

        public bool IsInitialized
        {
            get { return BrickStore.IsUsable(); }
        }

        /// <summary>The kernel is shared; disposing it leaves the other wrappers working.</summary>
        public void Dispose()
        {
        }
    }
}
