/*
 * Builds UI history detail entries from data entries. The nested operation is handed to a shared
 * OperationMapper, and each stored response message becomes a raw JSON token that keeps its
 * original text.
 */
using System.Collections.Generic;
using System.Linq;
using Belvara.Data.Api.Models;
using Belvara.UI.Models.History;
using Belvara.UI.Models.Operations;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping
{
    using Data = Belvara.Data.Models;

    [Mapper]
    public sealed partial class HistoryMapper : BaseMapper
    {
        /// <summary>
        /// One static instance serves every HistoryMapper; it is created once, when the class is
        /// first used.
        /// </summary>
        private static readonly OperationMapper OperationMapper = new OperationMapper();

        public OperationHistoryDetailEntry MapToUiHistoryEntry(Data.OperationHistoryDetailEntry historyDetailEntry)
        {
            // ResponseMessages must be non-null, because Select is called on it directly.
            return new OperationHistoryDetailEntry
            {
                Id = historyDetailEntry.Id,
                Timestamp = historyDetailEntry.Timestamp,
                Operation = MapToUiOperationWithDetail(historyDetailEntry.Operation),
                ResponseMessages = historyDetailEntry.ResponseMessages.Select(x => MapJsonElementToJRaw(x)).ToList(),
            };
        }

        public List<OperationHistoryDetailEntry> MapToUiHistoryEntries(List<Data.OperationHistoryDetailEntry> historyDetailEntries)
        {
            return historyDetailEntries.Select(x => MapToUiHistoryEntry(x)).ToList();
        }

        private OperationWithDetail MapToUiOperationWithDetail(IOperationWithDetail operationWithDetail)
            => OperationMapper.MapToUiOperationWithDetail(operationWithDetail);
    }
}
