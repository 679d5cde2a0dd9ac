using System.Collections.Generic;

namespace FBReader.Core
{
    /// <summary>
    /// Facebook category interface used to create a user defined categories.
    /// </summary>
    public interface ICategory
    {
        /// <summary>
        /// Gets or sets the category's name
        /// </summary>
        string CategoryName { get; set; }

        /// <summary>
        /// Update time
        /// </summary>
        int MinutesToUpdate { get; set; }

        /// <summary>
        /// Stakeholder count in this category
        /// </summary>
        int StakeHoldersCount { get; }        

        /// <summary>
        /// Gets or sets the image index
        /// </summary>
        int ImageIndex { get; set; }

        /// <summary>
        /// Defines whether this category is deletable
        /// </summary>
        bool Undeletable { get; set; }

        /// <summary>
        /// Gets list of stakeholders defined in this category
        /// </summary>
        List<FacebookStakeholder> StakeHoldersInCategory { get; }

        /// <summary>
        /// Adds a stakeholder to this category
        /// </summary>
        /// <param name="holder"></param>
        void AddStakeHolder(FacebookStakeholder holder);

        /// <summary>
        /// Removes a stakeholder from this category
        /// </summary>
        /// <param name="holder"></param>
        void RemoveStakeHolder(FacebookStakeholder holder);      
    }
}
