using System;

namespace paravili.Services
{
    /// <summary>
    /// Tells every subscriber to forget what the last source left behind.
    /// </summary>
    public interface IResetHandlerService
    {
        event EventHandler Reset;

        void DoReset();
    }
}
