/*
 * Pairs a source segment number with a destination segment number.
 */
using QuadaFen.Api.Dto;

namespace QuadaFen.Api.Dto
{
    public class SegDto
    {
        public string SourceSegNo { get; set; }
        public string DestinationSegNo { get; set; }
    }
}
