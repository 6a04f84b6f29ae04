/*
 * Cloud parameter that resolves its definition by name from the CloudSharedParameters singleton's
 * file, so construction throws on an unknown name; Clone rebuilds one from the stored fields.
 */
using ZalroZa.Parameters;

namespace ZalroZa.Parameters
{
    public class OSFCloudParameter : CloudParameter
    {
        public OSFCloudParameter(string name, CloudParameterTypes parameterType, bool isFormula = false) : base(name, parameterType, isFormula)
        {
            _Definition = CloudSharedParameters.Instance.GetDefinition(name);
        }

        public override object Clone()
        {
            return new OSFCloudParameter(_Name, _ParameterType, _IsFormula);
        }
    }
}
