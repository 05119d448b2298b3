/*
 * Data holder of two public string fields, ModelName and Target.
 */
namespace ProjectorSettingSimulator.ProjectorModel
{
    public class ModelData
    {
        public string ModelName;
        public string Target;

    }
}
