/*
 * One labour line of a claim, with claimed, recommended and disallowed amounts, keyed by a
 * generated Guid and carrying the claim's ref_no.
 */
using ServiceStack.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Valuation_Labours
    {

        public Valuation_Labours()
        {

            // Uses the same key scheme as Valuation_Details: a 32-character Guid with no hyphens
            // fits the key length, and LastUpdate starts as the local time of construction.
            Guid = System.Guid.NewGuid().ToString("N");
            LastUpdate = DateTime.Now;
        }
        /// <summary>
        /// Reset to 0 before a survey's rows are inserted, so each insert makes a fresh row.
        /// </summary>
        [Ignore]
        [NotMapped]
        public long rowid { get; set; }

        [Key]
        [StringLength(32)]
        public string Guid { get; set; }

        [StringLength(50)]
        [Column(Order = 1)]
        public string ref_no { get; set; }

        public string Details { get; set; }
        public Nullable<decimal> Claimed_Amount { get; set; }
        public Nullable<decimal> Recommended_Amount { get; set; }
        public Nullable<decimal> Disallow_Amount { get; set; }
        public Nullable<DateTime> LastUpdate { get; set; }

        [Ignore]
        public virtual Claim_Details Claim_Details { get; set; }
    }
}
