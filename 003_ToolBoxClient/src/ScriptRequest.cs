/*
 * Holds the fields of a script request as plain string properties. If the object is serialized
 * with StringAndJsonConvert.StructToJson, the JSON keys are exactly these property names, spelled
 * as they stand. Renaming a property such as maxVersioin would therefore change the key the server
 * receives.
 */
namespace ToolBoxClient
{
    // >>>请求脚本信息格式
    public class ScriptRequest
    {
        private string _msNumber;
        private string _maxVersioin;
        private string _varyVersion;
        private string _maxNeedExcuteFunctionNum;
        private string _maxNeedExcuteFunctionName;
        private string _maxFunctionValue;

        public string msNumber { get => _msNumber; set => _msNumber = value; }
        public string maxVersioin { get => _maxVersioin; set => _maxVersioin = value; }
        public string varyVersion { get => _varyVersion; set => _varyVersion = value; }
        public string maxNeedExcuteFunctionNum { get => _maxNeedExcuteFunctionNum; set => _maxNeedExcuteFunctionNum = value; }
        public string maxNeedExcuteFunctionName { get => _maxNeedExcuteFunctionName; set => _maxNeedExcuteFunctionName = value; }
        public string maxFunctionValue { get => _maxFunctionValue; set => _maxFunctionValue = value; }
    }
    
}
