using System.Net.Http.Json;
using TalveNor.Shared.Models;

namespace TalveNor.Client.Cliente
{
    /// <summary>
    /// Calls of the server's API for lockers, with their boxes, and for companies.
    /// </summary>
    public class Config2
    {
        private readonly HttpClient http;

        public Config2(HttpClient http)
        {
            this.http = http;
        }

        /// <summary>Null when the server holds no locker with that id.</summary>
        public Task<Locker?> GetLockerById(int id) => http.GetFromJsonAsync<Locker>($"api/locker/{id}");

        public Task<List<Locker>?> GetListaDeLockers() => http.GetFromJsonAsync<List<Locker>>("api/locker");

        public Task<List<Empresa>?> GetListaDeEmpresas() => http.GetFromJsonAsync<List<Empresa>>("api/empresa");

        public async Task<bool> DeleteLocker(int id) =>
            (await http.DeleteAsync($"api/locker/{id}")).IsSuccessStatusCode;
    }
}
