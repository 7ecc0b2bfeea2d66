/*
 * A plain exception whose unlocalized message holds the entity name and the missing Guid.
 */
using System;

namespace Belvara.Core.Exceptions
{
    public class ReferencedEntityNotFoundException : Exception
    {
        public ReferencedEntityNotFoundException(string entityName, Guid id) : base($"An {entityName} with the id {id} was not found")
        {
        }
    }
}
