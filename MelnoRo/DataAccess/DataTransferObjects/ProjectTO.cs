using System;

namespace MelnoRo.DataAccess.DataTransferObjects
{
    /// <summary>
    /// A model's post data: the project, the session and application that sent it, and an item
    /// per product type in the model.
    /// </summary>
    public class ProjectTO : TransferObjectBase
    {
        /// <summary>
        /// Session and its Application exist from the start, so callers can fill Application fields
        /// directly. Replacing Session drops that Application.
        /// </summary>
        public ProjectTO()
        {
            Session = new SessionTO();
            Session.Application = new ApplicationTO();
        }

        public String Name { get; set; }
        public String Number { get; set; }
        public String Status { get; set; }
        public String Author { get; set; }
        public String BuildingName { get; set; }
        public String Client { get; set; }
        public String OrganizationName { get; set; }
        public String OrganizationDescription { get; set; }
        public String Filename { get; set; }
        public LocationTO Location { get; set; }
        public SystemIdentifierTO[] Identifiers { get; set; }
        /// <summary>
        /// This is the same SessionTO type as a login result, used here to name the platform and
        /// application.
        /// </summary>
        public SessionTO Session { get; set; }
        public ProjectItemTO[] Items { get; set; }
    }

    public class SystemIdentifierTO
    {
        public String System { get; set; }
        public String Identifier { get; set; }
    }

    /// <summary>
    /// The host application a session sends from.
    /// </summary>
    public class ApplicationTO
    {
        public String Name { get; set; }
        public String Type { get; set; }
        public String Version { get; set; }
        public String Build { get; set; }
        public String PluginSource { get; set; }
        public String PluginBuild { get; set; }
        public String UserName { get; set; }
        public String ClientIp { get; set; }
    }

    public class ProjectItemTO
    {
        public String ID { get; set; }
        public String Family { get; set; }
        public String Type { get; set; }
        /// <summary>
        /// Price and Quantity are doubles sent as JSON numbers. Unset, they are 0, and Currency and
        /// QuantityUnit give their units.
        /// </summary>
        public Double Price { get; set; }
        public String Currency { get; set; }
        public Double Quantity { get; set; }
        public String QuantityUnit { get; set; }
        public CategoryTO[] Categories { get; set; }
        public MaterialTO[] Materials { get; set; }
        public ProductTO Product { get; set; }
    }

    public class CategoryTO
    {
        public String Taxonomy { get; set; }
        public String Title { get; set; }
    }

    public class MaterialTO
    {
        public String ID { get; set; }
        public MaterialTypeTO Type { get; set; }
        public Double Area { get; set; }
        public Double Volume { get; set; }
        /// <summary>
        /// The serializer uses property names as they stand, so this member is written as
        /// "product", unlike Product on ProjectItemTO.
        /// </summary>
        public ProductTO product { get; set; }
    }

    public class MaterialTypeTO
    {
        public String Name { get; set; }
    }

    public class ProductTO
    {
        public String ID { get; set; }
        public String Name { get; set; }
        public String Manufacturer { get; set; }
        public String Model { get; set; }
        public String Url { get; set; }
        public String ImageUrl { get; set; }
    }
}
