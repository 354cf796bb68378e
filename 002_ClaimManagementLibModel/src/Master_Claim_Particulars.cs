/*
 * Master row with head, Subhead and Particular text, a heading flag, filter text and an optional
 * Display_Order, plus an AssessmentType_ID value.
 */
using ServiceStack.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    public class Master_Claim_Particulars
    {
        /// <summary>
        /// The Rowid property maps to the column named rowid, and the database generates its value
        /// on insert.
        /// </summary>
        [Column("rowid")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Rowid { get; set; }
        public long AssessmentType_ID { get; set; }

        [StringLength(50)]
        public string head { get; set; }

        [StringLength(50)]
        public string Subhead { get; set; }

        [StringLength(50)]
        public string Particular { get; set; }
        public Boolean Is_Heading { get; set; }

        [StringLength(50)]
        public string EnableFilter { get; set; }
        public Nullable<int> Display_Order { get; set; }
    }
}
