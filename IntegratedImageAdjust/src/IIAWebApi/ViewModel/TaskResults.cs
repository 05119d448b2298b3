namespace IIAWebApi.ViewModel
{
    /// <summary>Outcomes of an adjustment run.</summary>
    public class TaskResults
    {
        public OperationResult GeometryBlending { get; set; }
    }
}
