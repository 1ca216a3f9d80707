/*
 * Wraps a read-only ProductDto with a mutable count, HowManyOfMe, whose setter goes through
 * MvbBindable's SetProperty.
 */
using DalveLix.Dtos;
using Mvb.Core.Base;

namespace DalveLix.Domain.Model
{
    public class Product : MvbBindable
    {
        private int _howManyOfMe;

        public ProductDto ProductDto { get; }

        public Product(ProductDto productDto)
        {
            ProductDto = productDto;
        }

        public int HowManyOfMe
        {
            get { return _howManyOfMe; }
            set { SetProperty(ref _howManyOfMe, value); }
        }
    }
}
