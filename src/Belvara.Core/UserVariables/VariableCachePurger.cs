/*
 * Purger, off by default, that clears user variables both from storage and from the in-memory
 * VariableState.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.UserVariables
{
    public partial class VariableCachePurger : ICachePurger
    {
        public VariableCachePurger(UserVariableStorage userVariableStorage, VariableState variableState)
        {
            _userVariableStorage = userVariableStorage;
            _variableState = variableState;
        }

        public bool EnabledByDefault => false;

        public async Task Purge()
        {
            // Storage is cleared and awaited first; if that throws, the in-memory state is left
            // unchanged.
            await _userVariableStorage.RemoveAll();
            _variableState.RemoveAll();
        }
    }
}
