/*
 * One particulars row of a claim, with the same head, subhead, particular, heading flag and
 * display order fields as Master_Claim_Particulars. It is keyed by a generated Guid and carries
 * the claim's ref_no.
 */
using ServiceStack.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Valuation_Particulars
    {

        public Valuation_Particulars()
        {

            // Only the Guid is set here, since this row has no LastUpdate field. Is_Heading is
            // nullable here, whereas it is not nullable on Master_Claim_Particulars.
            Guid = System.Guid.NewGuid().ToString("N");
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
        public string Head { get; set; }

        [StringLength(50)]
        public string Subhead { get; set; }
        public string Particular { get; set; }
        public Nullable<bool> Is_Heading { get; set; }
        public Nullable<int> Display_Order { get; set; }

        [Ignore]
        public virtual Claim_Details Claim_Details { get; set; }
    }
}
