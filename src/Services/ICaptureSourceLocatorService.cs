/*
 * Gives the capture sources that a viewer may choose from.
 */
using System.Collections.Generic;

namespace paravili.Services
{
    public interface ICaptureSourceLocatorService
    {
        IEnumerable<ICaptureSource> GetAvailableSources();
    }
}
