/*
 * Async contract for address storage: addresses, named address books, links between accounts and
 * addresses, per-account shipping accounts, and a default address per ShipTo value. Address ids
 * are decimal while account and book ids are int; SaveAddress and AddShipAcct return decimal
 * values, matching the decimal address id taken by SaveAddressToAccount and
 * UpdateDefaultSSAddress.
 */
using TeltaZa.Shared.Models.Addresses;

namespace TeltaZa.Shared.Interfaces
{
    public interface ICBAddressRepository
    {
        Task<List<Address>> GetAllAddresses();
        Task<List<AddressBook>> GetAllAddressBooks();
        Task<List<Address>> SearchAddresses(string SearchTerm);
        Task<List<Address>> GetAddressesForBook(int BookId);
        /// <summary>
        /// Overload taking the book's name rather than its int id.
        /// </summary>
        Task<List<Address>> GetAddressesForBook(string BookName);
        Task<decimal> SaveAddress(Address address);
        Task SaveAddressBook(AddressBook addressBook);
        Task DeleteAddressBook(int addressBookId);
        Task<List<Address>> GetAddressesForAccount(int accountId);
        Task SaveAddressToAccount(int accountId, decimal addressId);
        Task RemoveAddressFromAccount(int accountId, decimal addressId);
        Task<List<ShipAcct>> GetShipAccts(int accountId);
        Task<decimal> AddShipAcct(int accountId, ShipAcct shipAcct);
        Task UpdateShipAcct(int accountId, ShipAcct shipAcct);
        Task DeleteShipAcct(int shipAcctId);
        Task UpdateShipAcctUse(int shipAcctId);
        Task UpdateDefaultSSAddress(string ShipTo, decimal AddressId);
        Task<Address> GetDefaultSSAddress(string ShipTo);
    }
}
