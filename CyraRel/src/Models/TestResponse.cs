/*
 * Test result that adds a single DateTime value to the base fields.
 */
using System;

namespace CyraRel.Models
{
    public class TestResponse : BaseResponse
    {
        public DateTime CurrenDate { get; set; }
    }
}
