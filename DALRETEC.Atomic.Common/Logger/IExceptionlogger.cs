/*
 * Contract for a component that records an Exception through one log method.
 */
using System;

namespace DALRETEC.Atomic.Common.Logger
{
    public interface IExceptionlogger
    {
        void log(Exception exception);

    }
}
