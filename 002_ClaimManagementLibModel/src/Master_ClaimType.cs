/*
 * Lookup row for claim assessment types: a long ID, a required Assessment_Type of up to 100
 * characters, and a nullable Enabled flag.
 */
using ServiceStack.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Master_ClaimType
    {

        public long ID { get; set; }

        [Required]
        [StringLength(100)]
        public string Assessment_Type { get; set; }
        public Nullable<bool> Enabled { get; set; }

    }
}
