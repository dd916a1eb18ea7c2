/*
 * Exception type that carries only a message, for answer errors.
 */
using System;

namespace QuadaLor.Core.NET.Exceptions
{
    public class AnswerException : Exception
    {
        public AnswerException(string message) : base(message)
        { }
    }
}
