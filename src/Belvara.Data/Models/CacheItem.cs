/*
 * A cached byte payload for a project, identified by Key and tagged with a Type string.
 */
using System;

namespace Belvara.Data.Models;

public class CacheItem : BaseEntity
{
    public Guid ProjectId { get; set; }

    public string Key { get; set; } = string.Empty;

    public byte[] Content { get; set; } = Array.Empty<byte>();

    public string Type { get; set; } = string.Empty;

    /// <summary>
    /// Ttl is a DateTime, so it holds a point in time rather than a duration.
    /// </summary>
    public DateTime Ttl { get; set; }
}
