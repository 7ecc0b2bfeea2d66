/*
 * Reports an empty file and names its path in the message.
 */
using System;

namespace Belvara.Data.Exceptions;

public class EmptyFileException : Exception
{
    internal EmptyFileException(string path)
        : base("The file " + path + " is empty.")
    {
    }
}
