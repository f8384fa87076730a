/*
 * SAT status result; ConteudoRetorno holds the returned content as a single string.
 */
namespace CyraRel.Models
{
    public class SatStatusResponse : BaseResponse
    {
        public string ConteudoRetorno { get; set; }
    }
}
