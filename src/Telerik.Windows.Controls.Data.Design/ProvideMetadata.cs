using Microsoft.Windows.Design.Metadata;

// The designer reads this attribute to find and create the class that builds this assembly's attribute table.
[assembly: ProvideMetadata(typeof(Telerik.Windows.Controls.Data.Design.MetadataRegistration))]
