public interface IDamageSource {
}
