/*
 * Immutable result of loading a definition file: the parsed entries as a read-only wrapper over
 * the given list, an update timestamp and the raw text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class DefinitionFileData<T>
{
    public DefinitionFileData(List<T> entries, long updateTimestamp, string rawData)
    {
        this.Entries = new ReadOnlyCollection<T>(entries);
        this.UpdateTimestamp = updateTimestamp;
        this.RawData = rawData;
    }

    public ReadOnlyCollection<T> Entries { get; private set; }

    public long UpdateTimestamp { get; private set; }

    public string RawData { get; private set; }
}
