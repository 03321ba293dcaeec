namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// Represents a ip address
    /// </summary>
    public struct IpAddress
    {
        /// <summary>
        /// Represents a first octet
        /// </summary>
        public byte FirstOctet;
        /// <summary>
        /// Represents a second octet
        /// </summary>
        public byte SecondOctet;
        /// <summary>
        /// Represents a third octet
        /// </summary>
        public byte ThirdOctet;
        /// <summary>
        /// Represents a fourth octet
        /// </summary>
        public byte FourthOctet;

        /// <summary>
        /// The ip adress structure initializer
        /// </summary>
        /// <param name="firstOctet">The first ip octet</param>
        /// <param name="secondOctet">The second ip octet</param>
        /// <param name="thirdOctet">The third ip octet</param>
        /// <param name="fourthOctet">The fourth ip octet</param>
        public IpAddress(byte firstOctet, byte secondOctet, byte thirdOctet, byte fourthOctet)
        {
            FirstOctet = firstOctet;
            SecondOctet = secondOctet;
            ThirdOctet = thirdOctet;
            FourthOctet = fourthOctet;
        }

        /// <summary>
        /// Returns a string that represents current ip address 
        /// </summary>
        /// <returns>The string that represents current ip address</returns>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", FirstOctet, SecondOctet, ThirdOctet, FourthOctet);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a boxed IpAddress, including null, compares unequal.
            if (!(obj is IpAddress))
            {
                return false;
            }

            IpAddress other = (IpAddress)obj;
            // Two addresses are equal only when all four octets match in order.
            return FirstOctet == other.FirstOctet && SecondOctet == other.SecondOctet
                && ThirdOctet == other.ThirdOctet && FourthOctet == other.FourthOctet;
        }

        /// <summary>
        /// Hashing function of the current object 
        /// </summary>
        /// <returns>The int value of current object hashing</returns>
        public override int GetHashCode()
        {
            string a = string.Concat(FirstOctet, SecondOctet, ThirdOctet, FourthOctet);
            int res = -1;

            if (!string.IsNullOrEmpty(a))
            {
                int.TryParse(a, out res);
            }

            return res;
        }
    }
}
