using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ServiceStack.DataAnnotations;

namespace ClaimManagementLib.Model
{
    public class Valuation_Photo
    {

        /// <summary>
        /// The key is a 32-character hexadecimal Guid generated on creation.
        /// </summary>
        public Valuation_Photo()
        {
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

        /// <summary>
        /// Holds the ref_no of the owning claim.
        /// </summary>
        [StringLength(50)]
        [Column(Order = 1)]
        public string ref_no { get; set; }

        public string Name{ get; set; }

        /// <summary>
        /// The stored value is only a path string. The image itself is not kept in this table.
        /// </summary>
        public string Path { get; set; }

        [Ignore]
        public virtual Claim_Details Claim_Details { get; set; }
    }
}
