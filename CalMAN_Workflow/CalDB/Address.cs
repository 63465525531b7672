namespace Cal.CalDB
{
    /// <summary>
    /// An address being edited, apart from any record.
    /// </summary>
    public class TemporaryAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        internal T CopyTo<T>(T target) where T : TemporaryAddress
        {
            target.Street = Street;
            target.City = City;
            target.State = State;
            target.PostalCode = PostalCode;
            target.Country = Country;
            return target;
        }
    }

    /// <summary>
    /// The address of a record; it is stored with the record's SaveChanges.
    /// </summary>
    public class Address : TemporaryAddress
    {
        /// <summary>
        /// A copy to edit.
        /// </summary>
        public TemporaryAddress ToTemporaryAddress()
        {
            return CopyTo(new TemporaryAddress());
        }

        /// <summary>
        /// Takes the values of an edited copy.
        /// </summary>
        public void UpdateFromTemporraryAddress(TemporaryAddress address)
        {
            address.CopyTo(this);
        }
    }
}
