/*
 * Raises Reset synchronously on the caller's thread, calling each subscriber in turn; with no
 * subscribers it does nothing.
 */
using System;

namespace paravili.Services
{
    public class ResetHandlerService : IResetHandlerService
    {
        public event EventHandler Reset;

        public void DoReset()
        {
            Reset?.Invoke(this, EventArgs.Empty);
        }
    }
}
