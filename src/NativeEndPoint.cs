using System;
using System.Net;

namespace TeldaLin {

    /// <summary>
    ///     Derive a class from <see cref="IPEndPoint"/> that is able to set a raw socket
    ///     address information structure and return it.
    /// </summary>
	/// <remarks>
	///     This implementation asumes a sockaddr structure layout based on the most
	///     common implementations (see sys/socket.h), which has the following layout
	///     in pseudo code:
	///     <code>
	///     struct sockaddr {
	///        sa_family_t sa_family;     // Always short (2 bytes)
	///        char        sa_data[];     // Data (length depends on address family)
	///     }
	///     </code>
    /// </remarks>
    internal class NativeEndPoint : IPEndPoint
    {
		/// <summary>
		///     Array for storing the endpoint information.
		/// </summary>
    	public readonly byte[] NativeAddress;
    	
		/// <summary>
		///     Initializes the instance with the specified socket address information.
		/// </summary>
		/// <param name="address">Socket address information to pack.</param>
    	public NativeEndPoint(byte[] address)
    		: base(IPAddress.Any, 0)
    	{
    		// Copy the parameter, because the caller keeps control over its lifetime.
    		NativeAddress = new byte[address.Length];
    		Buffer.BlockCopy(address, 0, NativeAddress, 0, address.Length);
    		
    		// Address familiy placed at first two bytes - interpreted as little-endian //
    		short family = (short)((address[1] << 8) | address[0]) ;
    		
			// Endpoint data placed at the next two bytes - interpreted as big-endian. //
    		Port = (address[2] << 8) | address[3];

			// The IPv6 family value depends on the platform: 10 on Unix and 23 otherwise.
			if ((NativeSocket.UnixMode && family == 10) || (!NativeSocket.UnixMode && family == 23)) {
				// IPv6 address //
				uint addressData;
				byte[] uint128 = new byte[16];
				// Bytes 24 to 27 are read little-endian as the IPv6 scope id; the address itself
				// sits at bytes 8 to 23.
				addressData = (uint)((address[27] << 24) + (address[26] << 16) + (address[25] << 8) + address[24]);
				Buffer.BlockCopy(address, 8, uint128, 0, 16);
				Address = new IPAddress(uint128, addressData);
			} else {			
				// IPv4 address //
				long addressData = (long)((uint)((address[4] & 0xff) | ((address[5] << 8) & 0xff00) | ((address[6] << 16)  & 0xff0000) | (address[7] << 24)));
				Address = new IPAddress(addressData);
			}
    	}
    }
}
