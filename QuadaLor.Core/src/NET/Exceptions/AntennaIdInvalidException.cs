/*
 * Exception type that carries only a message, for invalid antenna IDs.
 */
using System;

namespace QuadaLor.Core.NET.Exceptions
{
    public class AntennaIdInvalidException : Exception
    {
        public AntennaIdInvalidException(string message) : base(message)
        { }
    }
}
