namespace QuadaLor.Core.NET
{
    public class CommunicationResultStatus
    {
        public int CommunicationFailureCommand;
        public bool CommunicationSuccessfulDuringDetection;
    }
}
