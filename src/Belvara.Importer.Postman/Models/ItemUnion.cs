/*
 * A collection tree node that is either a request Item or a Folder, and each conversion sets one
 * field and leaves the other null.
 */
#nullable enable

namespace Belvara.Importer.Postman.Models;

internal struct ItemUnion
{
    public Item? Item;
    public Folder? Folder;

    public static implicit operator ItemUnion(Item item) => new() { Item = item };
    public static implicit operator ItemUnion(Folder folder) => new() { Folder = folder };
}
