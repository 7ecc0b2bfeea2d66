using Belvara.Data;

namespace Belvara.Core.UserVariables
{
    public partial class VariableCachePurger
    {
        private readonly UserVariableStorage _userVariableStorage;
        private readonly VariableState _variableState;
    }
}
