/*
 * Declares a byte exchange with a device ID: send, receive a fixed-length or unsized reply, and
 * finish a read by logical name, each blocking or Task-based.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.RF
{
    public interface IRfToHeServices
    {
        void send(List<byte> bytes, String devID);
        List<byte> receive(int len, String devID);
        List<byte> receive( String devID);
        void FinishReadProcess(string logicalName);
        



        Task sendAsync(List<byte> bytes, String devID);
        Task<List<byte>> receiveAsync(int len, String devID);
        Task<List<byte>> receiveAsync(String devID);
        Task FinishReadProcessAsync(string logicalName);
    }
}
