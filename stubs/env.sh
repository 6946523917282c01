# Source this before starting a program: a private Mono registry and home for the run (never the
# machine's /etc/mono/registry), under .run/ at the repository root.
RUN_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)/.run"
export MONO_REGISTRY_PATH="$RUN_ROOT/registry" HOME="$RUN_ROOT/home" MONO_IOMAP=all
mkdir -p "$MONO_REGISTRY_PATH" "$HOME"
