/*
 * Bundles an operation type string with its pictures, segment change history and segment data
 * taken from the API DTOs.
 */
using QuadaFen.Api.Dto;
using System.Collections.Generic;

namespace QuadaFen.Models
{
    public class Operation
    {
        public string Type { get; set; }
        public List<PictureDto> Pictures { get; set; }
        public WORD_OrderSegmentChangeHistoryDto SegmentChangeHistory { get; set; }
        public SegDto SegDto { get; set; }
    }
}
