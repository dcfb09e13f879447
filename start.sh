#!/bin/bash
# Serves /FolderView/, /HelloUpload/ and /ImageGallery/ at http://127.0.0.1:$PORT (default 8080)
# through Apache with mod_mono; mod-mono-server4 listens on $MONO_PORT (default PORT + 1).
cd "$(dirname "$0")"
export ROOT=$PWD PORT=${PORT:-8080} RUN=$(mktemp -d)
export MONO_PORT=${MONO_PORT:-$((PORT + 1))}
mkdir -p FolderView/Files ImageGallery/Images
mod-mono-server4 --port $MONO_PORT --address 127.0.0.1 --nonstop \
	--applications /FolderView:$ROOT/FolderView,/HelloUpload:$ROOT/HelloUpload,/ImageGallery:$ROOT/ImageGallery &
mono=$!
# in its own session: Apache signals its whole process group when it stops
setsid apache2 -DFOREGROUND -f $ROOT/apache.conf &
apache=$!
trap 'kill $apache $mono 2>/dev/null; rm -rf $RUN' EXIT
trap exit INT TERM
wait -n
