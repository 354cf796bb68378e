/*
 * One valuation line of a claim, with a quantity and claimed, three recommended, nil-depreciation
 * and disallowed amounts. It carries the claim's ref_no and is keyed by its own Guid string rather
 * than a database-generated number.
 */
using System;
using ServiceStack.DataAnnotations;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Valuation_Details
    {
        /// <summary>
        /// Guid.ToString("N") yields 32 hex digits with no hyphens, which exactly fills the
        /// StringLength(32) key. LastUpdate is set to the local time at which the object is
        /// constructed.
        /// </summary>
        public Valuation_Details()
        {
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

        [StringLength(50)]
        public string Details { get; set; }

        public Nullable<short> Qty { get; set; }

        public Nullable<decimal> Claimed_Amount { get; set; }

        public Nullable<decimal> Recommented1_Amount { get; set; }

        public Nullable<decimal> Recommented2_Amount { get; set; }

        public Nullable<decimal> Recommented3_Amount { get; set; }

        public Nullable<decimal> Nil_Deprn_Amount { get; set; }

        public Nullable<decimal> Disallow_Amount { get; set; }

        public Nullable<DateTime> LastUpdate { get; set; }

        [Ignore]
        public virtual Claim_Details Claim_Details { get; set; }
    }
}
