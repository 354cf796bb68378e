/*
 * Holds one claim record keyed by ref_no, with party, policy, fee and rate fields, child
 * collections of valuation details, labours, photos and particulars, and optional links to an
 * insurer and a model. Properties that carry both [Ignore] and [NotMapped] are kept out of both
 * ServiceStack OrmLite and Entity Framework persistence. The constructor seeds the child
 * collections, so a new claim can collect rows before it is saved.
 */
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClaimManagementLib.Model
{
    
    public class Claim_Details
    {
        /// <summary>
        /// Not stored: [Ignore] hides it from OrmLite and [NotMapped] hides it from Entity
        /// Framework, so it lives only on the in-memory object; the same holds for the next five
        /// properties.
        /// </summary>
        [Ignore]
        [NotMapped]
        public string InsurersName { get; set; }

        [Ignore]
        [NotMapped]
        public string InsurersAddress { get; set; }

        [Ignore]
        [NotMapped]
        public string RSinWords { get; set; }

        [NotMapped]
        [Ignore]
        public decimal TotalAmount { get; set; }

        [NotMapped]
        [Ignore]
        public string Modal { get; set; }

        [NotMapped]
        [Ignore]
        public bool IsSelected { get; set;}

        /// <summary>
        /// Seeds each child collection with an empty HashSet, so callers can add rows to a new
        /// claim without a null check.
        /// </summary>
        public Claim_Details()
        {
            this.Valuation_Details = new HashSet<Valuation_Details>();
            this.Valuation_Labours = new HashSet<Valuation_Labours>();
            this.Valuation_Photo = new HashSet<Valuation_Photo>();
            this.Valuation_Particulars = new HashSet<Valuation_Particulars>();
        }

        /// <summary>
        /// Reset to 0 before a survey's rows are inserted, so each insert makes a fresh row.
        /// </summary>
        [Ignore]
        [NotMapped]
        public long rowid { get; set; }

        /// <summary>
        /// [Key] makes this the Entity Framework primary key, and [Compute] marks it as a computed
        /// column for OrmLite. It holds up to 50 characters, and each child row type has a matching
        /// ref_no field.
        /// </summary>
        [ServiceStack.DataAnnotations.Compute]
        [Key]
        [StringLength(50)]
        public string ref_no { get; set; }

        public Nullable<System.DateTime> Claim_Date { get; set; }

        /// <summary>
        /// Optional foreign key to Master_Insurers.ID, configured in OnModelCreating; null means no
        /// insurer is linked.
        /// </summary>
        public Nullable<long> Insurers_Id { get; set; }

        [StringLength(50)]
        public string Party { get; set; }

        [StringLength(50)]
        public string Party_Address1 { get; set; }

        [StringLength(50)]
        public string Party_Address2 { get; set; }

        [StringLength(50)]
        public string Party_Address3 { get; set; }

        [StringLength(60)]
        public string PolicyNo { get; set; }

        [StringLength(30)]
        public string Insurence_Period { get; set; }

        public Nullable<decimal> Sum_Insured { get; set; }

        public string NatureofAccident { get; set; }

        public string Surveyor_Comments { get; set; }

        public string Damage_Descriptions { get; set; }

        public string Remarks { get; set; }

        public Nullable<decimal> Salvage { get; set; }

        public Nullable<short> Percentage { get; set; }

        public Nullable<decimal> Estimated_Cost { get; set; }

        public Nullable<decimal> Less_Initial_Excess { get; set; }

        public Nullable<int> Bill_No { get; set; }

        public Nullable<System.DateTime> Bill_Date { get; set; }

        /// <summary>
        /// Stored with precision 13,2, while the other fee and rate fields use 10,2, so only this
        /// fee can go past 99,999,999.99.
        /// </summary>
        public Nullable<decimal> Valuation_Fee { get; set; }

        public Nullable<decimal> DA_Fee { get; set; }

        public Nullable<decimal> Conveyance_Fee { get; set; }

        public Nullable<decimal> Photo_Fee { get; set; }

        public Nullable<decimal> Service_Tax_Fee { get; set; }

        public Nullable<decimal> Tax_Rate { get; set; }

        public Nullable<decimal> Photo_Rate { get; set; }

        public Nullable<int> Photo_Count { get; set; }

        public Nullable<decimal> Conveyance_Rate { get; set; }

        public Nullable<int> Conveyance_Type { get; set; }

        public Nullable<long> ClaimType { get; set; }

        /// <summary>
        /// Optional foreign key to Master_Modal.ID, paired with the Master_Modal navigation below.
        /// </summary>
        public Nullable<long> ModalID { get; set; }

        public string Conveyance_Comment { get; set; }
        
        /// <summary>
        /// The navigation properties are marked [Ignore] so that OrmLite does not try to store them
        /// as columns.
        /// </summary>
        [Ignore]
        public virtual ICollection<Valuation_Details> Valuation_Details { get; set; }

        [Ignore]
        public virtual Master_Insurers Master_Insurers { get; set; }

        [Ignore]
        public virtual Master_Modal Master_Modal { get; set; }

        [Ignore]
        public virtual ICollection<Valuation_Labours> Valuation_Labours { get; set; }

        [Ignore]
        public virtual ICollection<Valuation_Photo> Valuation_Photo { get; set; }

        [Ignore]
        public virtual ICollection<Valuation_Particulars> Valuation_Particulars { get; set; }

    }
}
